/*
 * Converts between rotation matrices, quaternions and Euler angle triples, and supplies basic
 * quaternion operations with the real part first. QuaternionFromRotationMatrix reads only the
 * top-left 3×3 block, so 4×4 poses can be passed in. Quaternion2Euler computes five
 * rotation-matrix entries from a quaternion for a chosen axis sequence and hands them to
 * TwoAxisRot or ThreeAxisRot to get three radian angles. EulerToRotationAngles can then reorder a
 * three-axis result into a named triple.
 */
using System;
using System.Runtime.CompilerServices;
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Spatial.Euclidean;

namespace ElleVo.MathEx
{
    public static class QuaternionExtensions
    {
        /// <summary>
        /// The branch is chosen by the largest of the trace and the three diagonal entries, which
        /// keeps the divisor s away from zero for a proper rotation matrix; s is four times the
        /// component it is built from.
        /// </summary>
        public static Quaternion QuaternionFromRotationMatrix(this Matrix<double> rot)
        {
            var r11 = rot[0, 0];
            var r12 = rot[0, 1];
            var r13 = rot[0, 2];
            var r21 = rot[1, 0];
            var r22 = rot[1, 1];
            var r23 = rot[1, 2];
            var r31 = rot[2, 0];
            var r32 = rot[2, 1];
            var r33 = rot[2, 2];

            // For a unit quaternion the trace equals 4w² − 1, hence the name. Example: the
            // identity gives trace 3, s1 = 2·√4 = 4, w = 1 and x = y = z = 0.
            var fourWSquaredMinus1 = r11 + r22 + r33;
            if (fourWSquaredMinus1 > 0.0)
            {
                var s1 = Math.Sqrt(fourWSquaredMinus1 + 1.0) * 2.0;
                var w = 0.25 * s1;
                var x = (r32 - r23) / s1;
                var y = (r13 - r31) / s1;
                var z = (r21 - r12) / s1;
                return new Quaternion(w, x, y, z);
            }

            // Example: a 180° turn about the first axis, diag(1, −1, −1), has trace −1, so this
            // branch runs with s2 = 2·√4 = 4, giving x = 1 and w = y = z = 0.
            if (r11 > r22 && r11 > r33)
            {
                var s2 = Math.Sqrt(1.0 + r11 - r22 - r33) * 2.0;
                var w = (r32 - r23) / s2;
                var x = 0.25 * s2;
                var y = (r12 + r21) / s2;
                var z = (r13 + r31) / s2;
                return new Quaternion(w, x, y, z);
            }

            // A trace of exactly zero also falls through to these diagonal branches; when r22
            // equals r33 the final branch is used.
            if (r22 > r33)
            {
                var s3 = Math.Sqrt(1.0 + r22 - r11 - r33) * 2.0;
                var w = (r13 - r31) / s3;
                var x = (r12 + r21) / s3;
                var y = 0.25 * s3;
                var z = (r23 + r32) / s3;
                return new Quaternion(w, x, y, z);
            }

            var s4 = Math.Sqrt(1.0 + r33 - r11 - r22) * 2.0;
            var w2 = (r21 - r12) / s4;
            var x2 = (r13 + r31) / s4;
            var y2 = (r23 + r32) / s4;
            var z2 = 0.25 * s4;
            return new Quaternion(w2, x2, y2, z2);
        }

        /// <summary>
        /// Uses the unit-quaternion formula without normalising, so a quaternion of norm n yields
        /// every entry scaled by n². Example: w = z = √½ gives r00 = 0, r01 = −1, r10 = 1, the same
        /// matrix as PassiveRotation.R3(90°).
        /// </summary>
        public static Matrix<double> RotationMatrixFromQuaternion(this Quaternion q)
        {
            var qx = q.ImagX;
            var qy = q.ImagY;
            var qz = q.ImagZ;
            var qw = q.Real;

            double qxx = qx * qx;
            double qyy = qy * qy;
            double qzz = qz * qz;
            double qww = qw * qw;
            double qxqx2 = 2d * qx;
            double qyqy2 = 2d * qy;
            double qzqz2 = 2d * qz;
            double qyqxqw = qyqy2 * qx;
            double qzqxqw = qzqz2 * qx;
            double qzqyqw = qzqz2 * qy;
            double qxqw = qxqx2 * qw;
            double qyqw = qyqy2 * qw;
            double qzqw = qzqz2 * qw;
            double qww_qzz = (qww - qzz);
            double qxx_yy  = (qxx - qyy);

            double r00 = qww_qzz + qxx_yy;
            double r01 = qyqxqw - qzqw;
            double r02 = qzqxqw + qyqw;
            double r10 = qyqxqw + qzqw;
            double r11 = qww_qzz - qxx_yy;
            double r12 = qzqyqw - qxqw;
            double r20 = qzqxqw - qyqw;
            double r21 = qzqyqw + qxqw;
            double r22 = qww - qxx - qyy + qzz;
            var rot1 = new[] { r00, r01, r02 };
            var rot2 = new[] { r10, r11, r12 };
            var rot3 = new[] { r20, r21, r22 };
            return DenseMatrix.OfRowArrays(rot1, rot2, rot3);
        }

        /// <summary>
        /// Returns the atan2 of the first pair, the acos of the middle entry and the atan2 of the
        /// last pair; Math.Acos returns NaN if rounding pushes r21 slightly outside [−1, 1].
        /// </summary>
        private static double[] TwoAxisRot(double r11, double r12, double r21, double r31, double r32)
        {
            return new double[] { Math.Atan2(r11, r12), Math.Acos(r21), Math.Atan2(r31, r32) };
        }

        /// <summary>
        /// Uses asin for the middle angle, and the outer angles come back in reverse order: the
        /// atan2 of r31 and r32 first, that of r11 and r12 last.
        /// </summary>
        private static double[] ThreeAxisRot(double r11, double r12, double r21, double r31, double r32)
        {
            return new[] { Math.Atan2(r31, r32), Math.Asin(r21), Math.Atan2(r11, r12) };
        }

        /// <summary>
        /// Each case writes rotation-matrix entries in terms of the quaternion. Sequences that
        /// repeat an axis use the two-axis helper and the rest the three-axis one; results are
        /// radians. Example: the identity quaternion with ZYX passes (0, 1, 0, 0, 1) and returns
        /// [0, 0, 0].
        /// </summary>
        public static Double[] Quaternion2Euler(this Quaternion q, RotSeq rotSeq)
        {
            switch (rotSeq)
            {
                case RotSeq.ZYX:
                    return ThreeAxisRot(2 * (q.ImagX * q.ImagY + q.Real * q.ImagZ),
                        q.Real * q.Real + q.ImagX * q.ImagX - q.ImagY * q.ImagY - q.ImagZ * q.ImagZ,
                        -2 * (q.ImagX * q.ImagZ - q.Real * q.ImagY),
                        2 * (q.ImagY * q.ImagZ + q.Real * q.ImagX),
                        q.Real * q.Real - q.ImagX * q.ImagX - q.ImagY * q.ImagY + q.ImagZ * q.ImagZ);

                case RotSeq.ZYZ:
                    return TwoAxisRot(2 * (q.ImagY * q.ImagZ - q.Real * q.ImagX),
                        2 * (q.ImagX * q.ImagZ + q.Real * q.ImagY),
                        q.Real * q.Real - q.ImagX * q.ImagX - q.ImagY * q.ImagY + q.ImagZ * q.ImagZ,
                        2 * (q.ImagY * q.ImagZ + q.Real * q.ImagX),
                        -2 * (q.ImagX * q.ImagZ - q.Real * q.ImagY));

                case RotSeq.ZXY:
                    return ThreeAxisRot(-2 * (q.ImagX * q.ImagY - q.Real * q.ImagZ),
                        q.Real * q.Real - q.ImagX * q.ImagX + q.ImagY * q.ImagY - q.ImagZ * q.ImagZ,
                        2 * (q.ImagY * q.ImagZ + q.Real * q.ImagX),
                        -2 * (q.ImagX * q.ImagZ - q.Real * q.ImagY),
                        q.Real * q.Real - q.ImagX * q.ImagX - q.ImagY * q.ImagY + q.ImagZ * q.ImagZ);

                case RotSeq.ZXZ:
                    return TwoAxisRot(2 * (q.ImagX * q.ImagZ + q.Real * q.ImagY),
                        -2 * (q.ImagY * q.ImagZ - q.Real * q.ImagX),
                        q.Real * q.Real - q.ImagX * q.ImagX - q.ImagY * q.ImagY + q.ImagZ * q.ImagZ,
                        2 * (q.ImagX * q.ImagZ - q.Real * q.ImagY),
                        2 * (q.ImagY * q.ImagZ + q.Real * q.ImagX));

                case RotSeq.YXZ:
                    return ThreeAxisRot(2 * (q.ImagX * q.ImagZ + q.Real * q.ImagY),
                        q.Real * q.Real - q.ImagX * q.ImagX - q.ImagY * q.ImagY + q.ImagZ * q.ImagZ,
                        -2 * (q.ImagY * q.ImagZ - q.Real * q.ImagX),
                        2 * (q.ImagX * q.ImagY + q.Real * q.ImagZ),
                        q.Real * q.Real - q.ImagX * q.ImagX + q.ImagY * q.ImagY - q.ImagZ * q.ImagZ);

                case RotSeq.YXY:
                    return TwoAxisRot(2 * (q.ImagX * q.ImagY - q.Real * q.ImagZ),
                        2 * (q.ImagY * q.ImagZ + q.Real * q.ImagX),
                        q.Real * q.Real - q.ImagX * q.ImagX + q.ImagY * q.ImagY - q.ImagZ * q.ImagZ,
                        2 * (q.ImagX * q.ImagY + q.Real * q.ImagZ),
                        -2 * (q.ImagY * q.ImagZ - q.Real * q.ImagX));

                case RotSeq.YZX:
                    return ThreeAxisRot(-2 * (q.ImagX * q.ImagZ - q.Real * q.ImagY),
                        q.Real * q.Real + q.ImagX * q.ImagX - q.ImagY * q.ImagY - q.ImagZ * q.ImagZ,
                        2 * (q.ImagX * q.ImagY + q.Real * q.ImagZ),
                        -2 * (q.ImagY * q.ImagZ - q.Real * q.ImagX),
                        q.Real * q.Real - q.ImagX * q.ImagX + q.ImagY * q.ImagY - q.ImagZ * q.ImagZ);

                case RotSeq.YZY:
                    return TwoAxisRot(2 * (q.ImagY * q.ImagZ + q.Real * q.ImagX),
                        -2 * (q.ImagX * q.ImagY - q.Real * q.ImagZ),
                        q.Real * q.Real - q.ImagX * q.ImagX + q.ImagY * q.ImagY - q.ImagZ * q.ImagZ,
                        2 * (q.ImagY * q.ImagZ - q.Real * q.ImagX),
                        2 * (q.ImagX * q.ImagY + q.Real * q.ImagZ));

                case RotSeq.XYZ:
                    return ThreeAxisRot(-2 * (q.ImagY * q.ImagZ - q.Real * q.ImagX),
                        q.Real * q.Real - q.ImagX * q.ImagX - q.ImagY * q.ImagY + q.ImagZ * q.ImagZ,
                        2 * (q.ImagX * q.ImagZ + q.Real * q.ImagY),
                        -2 * (q.ImagX * q.ImagY - q.Real * q.ImagZ),
                        q.Real * q.Real + q.ImagX * q.ImagX - q.ImagY * q.ImagY - q.ImagZ * q.ImagZ);

                case RotSeq.XYX:
                    return TwoAxisRot(2 * (q.ImagX * q.ImagY + q.Real * q.ImagZ),
                        -2 * (q.ImagX * q.ImagZ - q.Real * q.ImagY),
                        q.Real * q.Real + q.ImagX * q.ImagX - q.ImagY * q.ImagY - q.ImagZ * q.ImagZ,
                        2 * (q.ImagX * q.ImagY - q.Real * q.ImagZ),
                        2 * (q.ImagX * q.ImagZ + q.Real * q.ImagY));

                case RotSeq.XZY:
                    return ThreeAxisRot(2 * (q.ImagY * q.ImagZ + q.Real * q.ImagX),
                        q.Real * q.Real - q.ImagX * q.ImagX + q.ImagY * q.ImagY - q.ImagZ * q.ImagZ,
                        -2 * (q.ImagX * q.ImagY - q.Real * q.ImagZ),
                        2 * (q.ImagX * q.ImagZ + q.Real * q.ImagY),
                        q.Real * q.Real + q.ImagX * q.ImagX - q.ImagY * q.ImagY - q.ImagZ * q.ImagZ);

                case RotSeq.XZX:
                    return TwoAxisRot(2 * (q.ImagX * q.ImagZ - q.Real * q.ImagY),
                        2 * (q.ImagX * q.ImagY + q.Real * q.ImagZ),
                        q.Real * q.Real + q.ImagX * q.ImagX - q.ImagY * q.ImagY - q.ImagZ * q.ImagZ,
                        2 * (q.ImagX * q.ImagZ + q.Real * q.ImagY),
                        -2 * (q.ImagX * q.ImagY - q.Real * q.ImagZ));

                // Only values outside the twelve named sequences, such as an integer cast to
                // RotSeq, reach this throw.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public enum RotSeq
        {
            ZYX,
            ZYZ,
            ZXY,
            ZXZ,
            YXZ,
            YXY,
            YZX,
            YZY,
            XYZ,
            XYX,
            XZY,
            XZX
        }

        /// <summary>
        /// Reorders a three-angle array into the tuple (e, n, p) for the six three-axis sequences.
        /// The two-axis sequences and any other value throw, and the array must hold at least three
        /// entries.
        /// </summary>
        public static (Angle e, Angle n, Angle p) EulerToRotationAngles(this double[] values, RotSeq seq)
        {
            // radians please
            var x = Angle.FromRadians(values[0]);
            var y = Angle.FromRadians(values[1]);
            var z = Angle.FromRadians(values[2]);
            switch (seq)
            {
                case RotSeq.ZYX:
                    return (x, y, z);
                case RotSeq.ZXY:
                    return (y, x, z);
                case RotSeq.YXZ:
                    return (y, z, x);
                case RotSeq.YZX:
                    return (x, z, y);
                case RotSeq.XYZ:
                    return (z, y, x);
                case RotSeq.XZY:
                    return (z, x, y);
                default:
                    throw new ArgumentOutOfRangeException(nameof(seq), seq, null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Quaternion Conjugate(Quaternion value)
        {
            // For a unit quaternion the conjugate is also its inverse, turning the rotation the
            // other way.
            return new Quaternion(value.Real, -value.ImagX, -value.ImagY, -value.ImagZ);
        }

        /// <summary>
        /// The angle is in radians and halved, since a quaternion rotates by twice its half-angle.
        /// The axis is not normalised, so the result is a unit quaternion only when the axis has
        /// length 1. Example: axis (0, 0, 1) and angle π give (0, 0, 0, 1) up to rounding.
        /// </summary>
        public static Quaternion CreateFromAxisAngle(Vector<double> axis, double angle)
        {
            var halfAngle = angle * 0.5;
            var s = Math.Sin(halfAngle);
            var c = Math.Cos(halfAngle);
            return new Quaternion(c, axis[0] * s, axis[1] * s, axis[2] * s);
        }

        /// <summary>
        /// Computes the Hamilton product value2 · value1: the real part is bw·aw minus the dot
        /// product, the vector part aw·b + bw·a + b × a. Swapping the arguments flips the sign of
        /// the cross term, so order matters.
        /// </summary>
        public static Quaternion Concatenate(Quaternion value1, Quaternion value2)
        {
            // Obtain the x, y, and z components of each quaternion.
            var bx = value2.ImagX;
            var by = value2.ImagY;
            var bz = value2.ImagZ;
            // Store the w component of the second vector in a temporary Variable.
            var bw = value2.Real;
            var ax = value1.ImagX;
            var ay = value1.ImagY;
            var az = value1.ImagZ;
            var aw = value1.Real;
            // The denoted operation [Expression 1].[Expression 2] - [Expression 2].[Expression 1 ] + w2V1 + w1V2
            // The expression below also constructs a quaternion using our new ImagX, ImagY, ImagZ and real values.
            var xV1byV2z = by * az - bz * ay;
            var yV1byV2z = bz * ax - bx * az;
            var zV1byV2z = bx * ay - by * ax;
            var xV1dotV2 = bx * ax + by * ay + bz * az;
            // xy and xz hold the result's ImagX and ImagY; the ImagZ part is formed inline in the
            // return.
            var xy = bx * aw + ax * bw + xV1byV2z;
            var xz = by * aw + ay * bw + yV1byV2z;
            return new Quaternion(bw * aw - xV1dotV2, xy, xz, bz * aw + az * bw + zV1byV2z);
        }
    }
}
