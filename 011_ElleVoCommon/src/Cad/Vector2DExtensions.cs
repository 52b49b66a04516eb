using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{

    /// <summary>
    /// WPF Matrix.Rotate takes degrees, so radians are converted first.
    /// </summary>
    public static class Vector2DExtensions
    {
        /// <summary>
        /// Rotating a vector about the origin (0,0)
        /// </summary>
        /// <param name="angleDegrees">Angle rotated about the origin.
        /// Positive to rotate CCW, Negative to rotate CW.
        /// </param>
        public static Vector RotateByDegrees(this Vector axis, double angleDegrees)
        {
            Matrix m = Matrix.Identity;
            m.Rotate(angleDegrees);
            return m.Transform(axis);
        }

        public static Vector RotateByRadians(this Vector axis, double angleRadians)
        {
            return RotateByDegrees(axis, angleRadians * 180 / System.Math.PI);
        }

        /// <summary>
        /// These are static fields and can be reassigned, unlike readonly axes.
        /// </summary>
        public static Vector XAxis = new Vector(1, 0);

        public static Vector YAxis = new Vector(0, 1);
    }
}
