using System.Windows;
using System.Windows.Media.Media3D;
using ElleVo.Common.Extensions;

namespace ElleVo.MathEx
{
    /// <summary>
    /// Helpers on the WPF point and vector structs used by the geometry algorithms (the Point3D
    /// ones are in ElleVo.Common.Extensions.Media3DExtensions).
    /// </summary>
    public static class WpfGeometryExtensions
    {
        /// <summary>
        /// True when both coordinates are finite numbers.
        /// </summary>
        public static bool IsValid(this Point point) => point.X.IsValid() && point.Y.IsValid();

        /// <summary>
        /// The dot (scalar) product of the two vectors; v.Multiply(v) is the squared length.
        /// </summary>
        public static double Multiply(this Vector3D left, Vector3D right) => Vector3D.DotProduct(left, right);

        /// <summary>
        /// The components as X, Y, Z.
        /// </summary>
        public static double[] ToArray(this Vector3D vector) => new[] { vector.X, vector.Y, vector.Z };

        /// <summary>
        /// The Euclidean distance between the two points.
        /// </summary>
        public static double DistanceTo(this Point point, Point other) => (other - point).Length;
    }
}
