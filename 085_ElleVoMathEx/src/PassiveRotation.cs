/*
 * Builds 3×3 rotation matrices about the first, second and third coordinate axes from an angle's
 * radian value, leaving the chosen axis row and column as in the identity.
 */
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.MathEx
{
    public static class PassiveRotation
    {
        private static readonly MatrixBuilder<double> Matrix = Matrix<double>.Build;

        public static Matrix<double> R1(Angle theta)
        {
            var c = System.Math.Cos(theta.Radians);
            var s = System.Math.Sin(theta.Radians);
            // Entries not set below stay zero because Matrix.Dense starts from a zero matrix.
            var m = Matrix.Dense(3, 3);
            m[0, 0] = 1;
            m[1, 1] = c;
            m[1, 2] = -s;
            m[2, 1] = s;
            m[2, 2] = c;
            return m;
        }

        public static Matrix<double> R2(Angle theta)
        {
            var c = System.Math.Cos(theta.Radians);
            var s = System.Math.Sin(theta.Radians);
            var m = Matrix.Dense(3, 3);
            m[0, 0] = c;
            m[0, 2] = s;
            m[1, 1] = 1;
            m[2, 0] = -s;
            m[2, 2] = c;
            return m;
        }

        public static Matrix<double> R3(Angle theta)
        {
            var c = System.Math.Cos(theta.Radians);
            var s = System.Math.Sin(theta.Radians);
            var m = Matrix.Dense(3, 3);
            // Example: R3(90°) has rows (0, −1, 0), (1, 0, 0), (0, 0, 1), so multiplying it by (1,
            // 0, 0) gives (0, 1, 0) up to cosine rounding.
            m[0, 0] = c;
            m[0, 1] = -s;
            m[1, 0] = s;
            m[1, 1] = c;
            m[2, 2] = 1;
            return m;
        }
    }
}
