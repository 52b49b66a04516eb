/*
 * Holds a planar affine transform built from a center shift, a rotation and per-axis scaling.
 * These are precomputed into six coefficients, so Forward is two multiply-add lines with the
 * offset Dx, Dy added last.
 */
using ElleVo.Common.Extensions;
using MathNet.Numerics.LinearAlgebra;
using System;

namespace ElleVo.NavViewCore.Cad.Transform
{
    public class EngineeringPositionTransformation
    {
        private double a11;
        private double a12;
        private double a13;
        private double a21;
        private double a22;
        private double a23;

        public EngineeringPositionTransformation(double dx, double dy, double theta,
            double cx = 0.0, double cy = 0.0, double sx = 1.0, double sy = 1.0)
        {
            Dx = dx;
            Dy = dy;
            Theta = theta;
            Mx = sx;
            My = sy;
            Cx = cx;
            Cy = cy;
            // Equal scale means sx and sy agree within the 0.00001 tolerance passed to EQ.
            HasEqualScale = sx.EQ(sy, 0.00001);

            var cos = Math.Cos(theta);
            var sin = Math.Sin(theta);

            var translateCenter = Matrix.DenseIdentity(3);
            translateCenter[0, 2] = cx;
            translateCenter[1, 2] = cy;
            var rotate = Matrix<double>.Build.Dense(3, 3);
            rotate[0, 0] = cos;
            rotate[0, 1] = -sin;
            rotate[1, 0] = sin;
            rotate[1, 1] = cos;
            rotate[2, 2] = 1.0;
            var scale = Matrix<double>.Build.Dense(3, 3);
            scale[0, 0] = sx;
            scale[1, 1] = sy;
            scale[2, 2] = 1.0;
            // On a column vector (x, y, 1) this product shifts by (cx, cy) first, then rotates
            // counterclockwise by theta, then scales. Example: with theta = 0, both scales 1, cx =
            // 10, dx = 5 and the rest 0, the point (1, 2) maps to (16, 2).
            var m = scale * rotate * translateCenter;

            // Keeps only the top two rows, because the third row of this product is always 0, 0,
            // 1.
            a11 = m[0, 0];
            a12 = m[0, 1];
            a13 = m[0, 2];
            a21 = m[1, 0];
            a22 = m[1, 1];
            a23 = m[1, 2];
        }

        public double Dx { get; }
        public double Dy { get; }

        public double Cx { get; }
        public double Cy { get; }

        public double Theta { get; }

        public double Mx { get; }
        public double My { get; }

        public bool HasEqualScale { get; }

        public void Forward(double xs, double ys, out double xt, out double yt)
        {
            xt = a11 * xs + a12 * ys + a13 + Dx;
            yt = a21 * xs + a22 * ys + a23 + Dy;
        }

        /// <summary>
        /// Shared builder; Matrix.DenseIdentity in the constructor calls this field.
        /// </summary>
        private static readonly MatrixBuilder<double> Matrix = Matrix<double>.Build;
    }
}
