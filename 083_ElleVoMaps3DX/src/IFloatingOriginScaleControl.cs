using ElleVo.Maps3DX.Core;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX
{
    /// <summary>
    /// A scene object positioned through a transform from local model coordinates to real-world
    /// coordinates.
    /// </summary>
    public interface IFloatingOriginScaleControl
    {
        /// <summary>
        /// The extent in local model coordinates that Transform maps out.
        /// </summary>
        BoundingBox BoundingBox { get; }

        /// <summary>
        /// Represents Transformation from local model coordinates to a "real-world" coordinates (real-world std. stuff like wgs84 or webmercator and heights in metric unit)
        /// This is used for applying [http://blogs.agi.com/insight3d/2013/07/17/using-floating-point-to-solve-precision-issues-in-a-3d-globe/] to 3d-engine coordinate system of our own style.
        /// </summary>
        Transform3D Transform { get; set; }

        /// <summary>
        /// Modifies Transform to contain additional operations from Engine-LCS to Local-Model-LCS, making
        /// all composite transforms relative to engine Camera instead of global scene coordinates.
        /// </summary>
        void AdjustTransformToCameraLocalCoordinates();
    }
}
