using System.Windows.Media.Media3D;

namespace ElleVo.Common.Extensions
{
    public static class Point3DMultiplyExtensions
    {
        /// <summary>
        /// Scales each coordinate by the factor, as a weight in a Bezier sum.
        /// </summary>
        public static Point3D Multiply(this Point3D point, double factor)
        {
            return new Point3D(point.X * factor, point.Y * factor, point.Z * factor);
        }
    }
}
