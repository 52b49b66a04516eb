using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;

namespace ElleVo.MathEx
{
    /// <summary>
    /// Elementary rotation matrices use the passive (frame) convention: R1(theta) rotates the
    /// coordinate frame, so a fixed vector's coordinates turn by -theta.
    /// </summary>
    public static class Rotation
    {
        private static readonly MatrixBuilder<double> Matrix = Matrix<double>.Build;
        private static readonly VectorBuilder<double> Vector = Vector<double>.Build;
        
        /// <summary>
        /// These fields are public and mutable, so assigning or editing one changes the axis for
        /// every caller.
        /// </summary>
        public static Vector<double> XAxis = Vector.Dense(new[] { 1, 0, 0d });
        public static Vector<double> YAxis = Vector.Dense(new[] { 0, 1, 0d });
        public static Vector<double> ZAxis = Vector.Dense(new[] { 0, 0, 1d });

        /// <summary>
        /// Passive rotation about X. For theta = 90 degrees, the Y axis (0,1,0) maps to (0,0,-1).
        /// </summary>
        public static Matrix<double> R1(Angle theta)
        {
            var c = cos(theta.Radians);
            var s = sin(theta.Radians);

            var matrix = Matrix.Dense(3, 3);

            matrix[0, 0] = 1;
            matrix[1, 1] = c;
            matrix[1, 2] = s;
            matrix[2, 1] = -s;
            matrix[2, 2] = c;

            return matrix;
        }

        public static Matrix<double> R2(Angle theta)
        {
            var c = cos(theta.Radians);
            var s = sin(theta.Radians);

            var matrix = Matrix.Dense(3, 3);

            matrix[0, 0] = c;
            matrix[0, 2] = -s;
            matrix[1, 1] = 1;
            matrix[2, 0] = s;
            matrix[2, 2] = c;

            return matrix;
        }

        public static Matrix<double> R3(Angle theta)
        {
            var c = cos(theta.Radians);
            var s = sin(theta.Radians);

            var matrix = Matrix.Dense(3, 3);

            matrix[0, 0] = c;
            matrix[0, 1] = s;
            matrix[1, 0] = -s;
            matrix[1, 1] = c;
            matrix[2, 2] = 1;

            return matrix;
        }

        /// <summary>
        /// Element-wise derivative of R1 with respect to theta in radians. The [0,0] entry stays
        /// zero because the constant 1 in R1 has no derivative.
        /// </summary>
        public static Matrix<double> R1Jacobian(Angle theta)
        {
            var c = cos(theta.Radians);
            var s = sin(theta.Radians);

            var matrix = Matrix.Dense(3, 3);

            matrix[1, 1] = -s;
            matrix[1, 2] = c;
            matrix[2, 1] = -c;
            matrix[2, 2] = -s;

            return matrix;
        }

        /// <summary>
        /// Derivative of R2 with respect to theta. The [1,1] entry is zero because the
        /// constant 1 in R2 has no derivative.
        /// </summary>
        public static Matrix<double> R2Jacobian(Angle theta)
        {
            var c = cos(theta.Radians);
            var s = sin(theta.Radians);

            var matrix = Matrix.Dense(3, 3);

            matrix[0, 0] = -s;
            matrix[0, 2] = -c;
            matrix[1, 1] = 0;
            matrix[2, 0] = c;
            matrix[2, 2] = -s;

            return matrix;
        }

        /// <summary>
        /// Derivative of R3 with respect to theta. The [2,2] entry is zero because the
        /// constant 1 in R3 has no derivative.
        /// </summary>
        public static Matrix<double> R3Jacobian(Angle theta)
        {
            var c = cos(theta.Radians);
            var s = sin(theta.Radians);

            var matrix = Matrix.Dense(3, 3);

            matrix[0, 0] = -s;
            matrix[0, 1] = c;
            matrix[1, 0] = -c;
            matrix[1, 1] = -s;
            matrix[2, 2] = 0;

            return matrix;
        }

        /// <summary>
        /// Planar form of R3. R2D_GetRotationAngle reads the angle back from row 0.
        /// </summary>
        public static Matrix<double> R2D(Angle theta)
        {
            var c = cos(theta.Radians);
            var s = sin(theta.Radians);

            var matrix = Matrix.Dense(2, 2);

            matrix[0, 0] = c;
            matrix[0, 1] = s;
            matrix[1, 0] = -s;
            matrix[1, 1] = c;

            return matrix;
        }

        /// <summary>
        /// Rotation about X,Y,Z in radians where R1 = R_x(phi), R2 = R_y(theta), R3 = R_z(psi)
        /// </summary>
        /// <param name="r1">Rotation Matrix R_x(phi)</param>
        /// <param name="r2">Rotation Matrix R_y(theta)</param>
        /// <param name="r3">Rotation Matrix R_z(psi)</param>
        /// <returns>Rotation Matrix</returns>
        public static Matrix<double> R123(Matrix<double> r1, Matrix<double> r2, Matrix<double> r3)
        {
            // Matrix product order matters: the result is R1*R2*R3, so R3 acts on a vector first.
            return r1 * r2 * r3;
        }

        /// <summary>
        /// Applies the x-y-z rotation sequence to the rotation matrix
        /// </summary>
        /// <param name="rx">x-axis rotation angle</param>
        /// <param name="ry">y-axis rotation angle</param>
        /// <param name="rz">z-axis rotation angle</param>
        /// <returns>Rotation Matrix R</returns>
        public static Matrix<double> R123(Angle rx, Angle ry, Angle rz)
        {
            var R_x = Rotation.R1(rx);
            var R_y = Rotation.R2(ry);
            var R_z = Rotation.R3(rz);

            return R123(R_x, R_y, R_z);
        }

        /// <summary>
        /// tan(theta) = y / x
        /// </summary>
        public static void R123_ToRotationAngles(this Matrix<double> r, out Angle xAxis, out Angle yAxis, out Angle zAxis)
        {
            // Inverts R1*R2*R3 built with passive matrices. Here r[0,2] = -sin(y), so y lies in
            // [-90, 90] degrees. When cos(y) is near 0, x and z are not separable and both Atan2
            // results become unreliable.
            var x = Math.Atan2(r[1, 2], r[2, 2]);
            var y = -Math.Asin(r[0, 2]);
            var z = Math.Atan2(r[0, 1], r[0, 0]);
            xAxis = Angle.FromRadians(x);
            yAxis = Angle.FromRadians(y);
            zAxis = Angle.FromRadians(z);
        }

        public static Angle[] R123_ToRotationAngles(this Matrix<double> r)
        {
            r.R123_ToRotationAngles(out var xAxis, out var yAxis, out var zAxis);
            return new[] { xAxis, yAxis, zAxis };
        }

        /// <summary>
        /// tan(theta) = y / x
        /// </summary>
        public static void R321_ToRotationAngles(this Matrix<double> r, out Angle xAxis, out Angle yAxis, out Angle zAxis)
        {
            // Reads the angles from the transposed layout of the 1-2-3 extraction. All three
            // results are then negated, which turns inverse-matrix angles into forward ones.
            var x = Math.Atan2(r[2, 1], r[2, 2]);
            var y = -Math.Asin(r[2, 0]);
            var z = Math.Atan2(r[1, 0], r[0, 0]);
            xAxis = Angle.FromRadians(x).Inverse();
            yAxis = Angle.FromRadians(y).Inverse();
            zAxis = Angle.FromRadians(z).Inverse();
        }

        public static Angle[] R321_ToRotationAngles(this Matrix<double> r)
        {
            r.R321_ToRotationAngles(out var xAxis, out var yAxis, out var zAxis);
            return new[] { xAxis, yAxis, zAxis };
        }

        /// <summary>
        /// Rotation about Z,X,Y in radians where R1 = R_x(phi), R2 = R_y(theta), R3 = R_z(psi)
        /// </summary>
        /// <param name="r1">Rotation Matrix R_x(phi)</param>
        /// <param name="r2">Rotation Matrix R_y(theta)</param>
        /// <param name="r3">Rotation Matrix R_z(psi)</param>
        /// <returns>Rotation Matrix</returns>
        public static Matrix<double> R312(Matrix<double> r1, Matrix<double> r2, Matrix<double> r3)
        {
            // The product is R3*R1*R2 (z, then x, then y as written). The argument names still
            // follow the axes, not the position in the product.
            return r3 * r1 * r2;
        }

        /// <summary>
        /// Applies the z-x-y rotation sequence to the rotation matrix
        /// </summary>
        /// <param name="rx">x-axis rotation angle</param>
        /// <param name="ry">y-axis rotation angle</param>
        /// <param name="rz">z-axis rotation angle</param>
        /// <returns>Rotation Matrix R</returns>
        public static Matrix<double> R312(Angle rx, Angle ry, Angle rz)
        {
            var R_x = Rotation.R1(rx);
            var R_y = Rotation.R2(ry);
            var R_z = Rotation.R3(rz);

            return R312(R_x, R_y, R_z);
        }

        /// <summary>
        /// The array must hold at least three radians in x, y, z order. Extra elements are ignored.
        /// </summary>
        public static Matrix<double> R312(double[] rxryrz)
        {
            return R312(rxryrz[0], rxryrz[1], rxryrz[2]);
        }

        public static Matrix<double> R312(double rx, double ry, double rz)
        {
            var ax = Angle.FromRadians(rx);
            var ay = Angle.FromRadians(ry);
            var az = Angle.FromRadians(rz);
            return R312(ax, ay, az);
        }

        /// <summary>
        /// tan(theta) = y / x
        /// </summary>
        public static void R312_ToRotationAngles(this Matrix<double> r, out Angle xAxis, out Angle yAxis, out Angle zAxis)
        {
            // For R3*R1*R2, r[2,1] = -sin(x), so x lies in [-90, 90] degrees. Near +/-90 degrees
            // the y and z angles are degenerate.
            var x = -Math.Asin(r[2, 1]);
            var y = Math.Atan2(r[2, 0], r[2, 2]);
            var z = Math.Atan2(r[0, 1], r[1, 1]);
            xAxis = Angle.FromRadians(x);
            yAxis = Angle.FromRadians(y);
            zAxis = Angle.FromRadians(z);
        }

        public static Angle[] R312_ToRotationAngles(this Matrix<double> r)
        {
            r.R312_ToRotationAngles(out var xAxis, out var yAxis, out var zAxis);
            return new[] { xAxis, yAxis, zAxis };
        }

        /// <summary>
        /// Gets the rotation angles (in radians) in an array in the order XAxis - YAxis - ZAxis
        /// </summary>
        /// <param name="r">Rotation Matrix</param>
        /// <returns>Rotation angles (radians) in an array in the order XAxis - YAxis - ZAxis</returns>
        public static double[] R312_ToRotationAnglesRad(this Matrix<double> r)
        {
            var rotationAngles = r.R312_ToRotationAngles();
            return new[] { rotationAngles[0].Radians, rotationAngles[1].Radians, rotationAngles[2].Radians };
        }

        /// <summary>
        /// Give a Rotation Matrix R(y,x,z), returns gamma (z axis)
        /// </summary>
        public static Angle R2D_GetRotationAngle(this Matrix<double> r)
        {
            return Angle.FromRadians(Math.Atan2(r[0, 1], r[0, 0]));
        }

        /// <summary>
        /// Rodrigues-style rotation taking unit vector a onto unit vector b: I + [v]x +
        /// [v]x^2/(1+c). The inputs must be unit length. It delegates to
        /// <see cref="Extensions.RotationMatrixTo"/>, which returns a half turn about an axis
        /// perpendicular to a when a = -b.
        /// </summary>
        public static Matrix<double> GetRotationMatrixTo(this Vector<double> a, Vector<double> b)
            => a.RotationMatrixTo(b);


        private static double cos(double value) => Math.Cos(value);
        private static double sin(double value) => Math.Sin(value);
    }
}
