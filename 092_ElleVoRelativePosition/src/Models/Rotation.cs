/*
 * Builds elementary 3×3 rotation matrices about the x, y and z axes, plus a 2×2 planar one, with
 * MathNet. The sign layout rotates the frame rather than the vector: at 90°, R3 maps (1, 0, 0) to
 * (0, −1, 0). R123 and R312 multiply prebuilt matrices in fixed orders. The matching extension
 * methods recover the three angles from such a product. Each extractor is only correct for a
 * matrix composed in its own order.
 */
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;
using System;

namespace ElleVo.RelativePosition.Models
{
    internal static class Rotation
    {       
        public static Matrix<double> R1(Angle theta)
        {
            var cosTheta = Math.Cos(theta.Radians); 
            var sinTheta = Math.Sin(theta.Radians);
            var m = Matrix<double>.Build.Dense(3, 3);
            m[0, 0] = 1;
            m[1, 1] = cosTheta;
            m[1, 2] = sinTheta;
            m[2, 1] = -sinTheta;
            m[2, 2] = cosTheta;
            return m;
        }

        public static Matrix<double> R2(Angle theta)
        {
            var cosTheta = Math.Cos(theta.Radians);
            var sinTheta = Math.Sin(theta.Radians);
            var m = Matrix<double>.Build.Dense(3, 3);
            m[0, 0] = cosTheta;
            m[0, 2] = -sinTheta;
            m[1, 1] = 1;
            m[2, 0] = sinTheta;
            m[2, 2] = cosTheta;
            return m;
        }

        public static Matrix<double> R3(Angle theta)
        {
            var cosTheta = Math.Cos(theta.Radians);
            var sinTheta = Math.Sin(theta.Radians);
            var m = Matrix<double>.Build.Dense(3, 3);
            m[0, 0] = cosTheta;
            m[0, 1] = sinTheta;
            m[1, 0] = -sinTheta;
            m[1, 1] = cosTheta;
            m[2, 2] = 1;
            return m;
        }

        /// <summary>
        /// Equals the upper-left 2×2 block of R3, so a planar rotation agrees with R3 applied to
        /// the x and y components.
        /// </summary>
        public static Matrix<double> R2D(Angle theta)
        {
            var cosTheta = Math.Cos(theta.Radians);
            var sinTheta = Math.Sin(theta.Radians);
            var m = Matrix<double>.Build.Dense(2, 2);
            m[0, 0] = cosTheta;
            m[0, 1] = sinTheta;
            m[1, 0] = -sinTheta;
            m[1, 1] = cosTheta;
            return m;
        }

        public static Matrix<double> R312(Matrix<double> r1, Matrix<double> r2, Matrix<double> r3)
        {
            // Applied to a column vector, r2 acts first, then r1, then r3.
            return r3 * r1 * r2;
        }

        public static Matrix<double> R123(Matrix<double> r1, Matrix<double> r2, Matrix<double> r3)
        {
            return r1 * r2 * r3;
        }

        /// <summary>
        /// Expects r = R1(x)·R2(y)·R3(z), whose first row is [cos y·cos z, cos y·sin z, −sin y].
        /// For example, y = 30° gives r[0,2] = −0.5, and −asin(−0.5) = 30°.
        /// </summary>
        public static void R123_ToRotationAngles(this Matrix<double> r, out Angle xAxis, out Angle yAxis, out Angle zAxis)
        {
            // Column 2 of the product is [−sin y, sin x·cos y, cos x·cos y], so the atan2 ratio
            // cancels cos y. The result is exact while y lies strictly between −90° and 90°.
            var RotXAxis = Math.Atan2(r[1, 2], r[2, 2]);
            var RotYAxis = -Math.Asin(r[0, 2]);
            var RotZAxis = Math.Atan2(r[0, 1], r[0, 0]);

            xAxis = Angle.FromRadians(RotXAxis);
            yAxis = Angle.FromRadians(RotYAxis);
            zAxis = Angle.FromRadians(RotZAxis);
        }

        /// <summary>
        /// Expects r = R3(z)·R1(x)·R2(y), whose bottom row is [cos x·sin y, −sin x, cos x·cos y].
        /// The x angle comes from the middle entry, and y comes from the outer two.
        /// </summary>
        public static void R312_ToRotationAngles(this Matrix<double> r, out Angle xAxis, out Angle yAxis, out Angle zAxis)
        {
            var RotXAxis = -Math.Asin(r[2, 1]);
            var RotYAxis = Math.Atan2(r[2, 0], r[2, 2]);
            // Here r[0,1] = sin z·cos x and r[1,1] = cos z·cos x, so atan2 yields z as long as cos
            // x is positive.
            var RotZAxis = Math.Atan2(r[0, 1], r[1, 1]);
                        
            xAxis = Angle.FromRadians(RotXAxis);
            yAxis = Angle.FromRadians(RotYAxis);
            zAxis = Angle.FromRadians(RotZAxis);
        }

        /// <summary>
        /// For R2D(θ), r[0,1] = sin θ and r[0,0] = cos θ, so atan2 recovers θ over the full range
        /// from −180° to 180°.
        /// </summary>
        public static Angle R2D_GetRotationAngle(this Matrix<double> r)
        {
            return Angle.FromRadians(Math.Atan2(r[0, 1], r[0, 0]));
        }
    }
}
