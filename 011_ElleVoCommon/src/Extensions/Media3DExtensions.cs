using System.Windows.Media.Media3D;

namespace ElleVo.Common.Extensions
{
    /// <summary>
    /// Checks and conversions of WPF 3D points.
    /// </summary>
    public static class Media3DExtensions
    {
        /// <summary>
        /// True when all three coordinates are finite numbers.
        /// </summary>
        public static bool IsValid(this Point3D point)
        {
            return point.X.IsValid() && point.Y.IsValid() && point.Z.IsValid();
        }

        /// <summary>
        /// The vector from the origin to the point.
        /// </summary>
        public static Vector3D ToVector3D(this Point3D point)
        {
            return new Vector3D(point.X, point.Y, point.Z);
        }
    }
}
