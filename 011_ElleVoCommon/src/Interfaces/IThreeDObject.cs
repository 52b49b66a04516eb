using System.Collections.Generic;

namespace ElleVo.Common.Interfaces
{
    /// <summary>
    /// An object placed in the 3D scene, giving the boxes that bound its model.
    /// </summary>
    public interface IThreeDObject
    {
        List<BoundingBox> GetBoundingBoxes();
    }
}
