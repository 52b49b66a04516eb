/*
 * Holds shared read-only 3D constants: the three unit axis vectors, the origin, and a point whose
 * coordinates are all NaN.
 */
using System.Windows.Media.Media3D;

namespace ElleVo.Common
{
    public static class Vector3DEx
    {
        public static Vector3D AxisX { get; } = new Vector3D(1, 0, 0);
        public static Vector3D AxisY { get; } = new Vector3D(0, 1, 0);
        public static Vector3D AxisZ { get; } = new Vector3D(0, 0, 1);
    }

    public static class Point3DEx
    {
        public static Point3D Origin { get; } = new Point3D(0, 0, 0);
        /// <summary>
        /// NaN never equals itself with ==, so check these coordinates with double.IsNaN.
        /// </summary>
        public static Point3D Invalid { get; } = new Point3D(double.NaN, double.NaN, double.NaN);
    }
}
