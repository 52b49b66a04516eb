// Stand-in for HelixToolkit.Wpf: extension methods on Vector3D.
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class Vector3DExtensions
    {
        /// <summary>True when any component is NaN.</summary>
        public static bool IsUndefined(this Vector3D vector)
        {
            return double.IsNaN(vector.X) || double.IsNaN(vector.Y) || double.IsNaN(vector.Z);
        }

        /// <summary>The point at the vector's tip from the origin.</summary>
        public static Point3D ToPoint3D(this Vector3D vector)
        {
            return new Point3D(vector.X, vector.Y, vector.Z);
        }
    }
}
