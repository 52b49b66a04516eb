using System.Windows.Media.Media3D;
using ElleVo.Common.Units;

namespace ElleVo.Maps3D
{
    /// <summary>
    /// Rotations of a 3D model about the scene's X, Y and Z axes by an angle, right-handed
    /// (counterclockwise when looking down the axis), as WPF matrices that act on row vectors.
    /// </summary>
    public static class AngleRotationExtensions
    {
        public static Matrix3D R1(this Angle angle) => Rotate(new Vector3D(1, 0, 0), angle);

        public static Matrix3D R2(this Angle angle) => Rotate(new Vector3D(0, 1, 0), angle);

        public static Matrix3D R3(this Angle angle) => Rotate(new Vector3D(0, 0, 1), angle);

        private static Matrix3D Rotate(Vector3D axis, Angle angle)
        {
            var matrix = Matrix3D.Identity;
            matrix.Rotate(new Quaternion(axis, angle.DecimalDegrees));
            return matrix;
        }
    }
}
