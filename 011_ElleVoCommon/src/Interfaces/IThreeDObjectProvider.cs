using System.Collections.Generic;

namespace ElleVo.Common.Interfaces
{
    /// <summary>
    /// Supplies the objects that a module places in the 3D scene.
    /// </summary>
    public interface IThreeDObjectProvider
    {
        IList<IThreeDObject> Objects { get; }
    }
}
