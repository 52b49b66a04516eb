/*
 * Represents orientation as a unit quaternion and pairs it with a Translation in
 * RigidBodyTransform. Quaternions are built from angles by composing the R1, R2 and R3 rotation
 * matrices and converting the product with the matrix-to-quaternion routine; the Matrix property
 * converts back. The Identity quaternion and RigidBodyTransform.None are shared static instances
 * that stand for no rotation and no transform.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using ElleVo.Common.Units;
using ElleVo.MathEx;

namespace ElleVo.NavViewCore.Observations
{
    public class Quaternion
    {
        /// <summary>
        /// Builds two rotations in the same 312 order, one from tX, tY, tZ and one from beta,
        /// alpha, gamma, and returns the quaternion of their product rT * rNed. Note that beta goes
        /// to R1 and alpha goes to R2.
        /// </summary>
        public static Quaternion Create(Angle tX, Angle tY, Angle tZ,
            Angle alpha, Angle beta, Angle gamma)
        {
            var t1 = Rotation.R1(tX);
            var t2 = Rotation.R2(tY);
            var t3 = Rotation.R3(tZ);
            var rT = t3 * t1 * t2;

            var r1 = Rotation.R1(beta);
            var r2 = Rotation.R2(alpha);
            var r3 = Rotation.R3(gamma);

            var rNed= r3 * r1 * r2;
            return Create(rT * rNed);
        }

        public static Quaternion Create312(Angle xRotation, Angle yRotation, Angle zRotation)
        {
            var r1 = Rotation.R1(xRotation);
            var r2 = Rotation.R2(yRotation);
            var r3 = Rotation.R3(zRotation);
            // In r3 * r1 * r2 the rightmost factor acts first on a column vector, so the y
            // rotation is applied first, then x, then z.
            return Create(r3 * r1 * r2);
        }

        /// <summary>
        /// Convert a rotation matrix to a normalized quaternion.
        /// </summary>
        /// <param name="mat">Must be a 3x3 rotation matrix</param>
        /// <returns>a quaternion</returns>
		public static Quaternion Create(Matrix<double> mat)
        {
            double W;
            double X;
            double Y;
            double Z;

            // T is the trace plus one, which for a unit quaternion equals 4W²; e.g. the identity
            // matrix gives T = 4, s = 4, X = Y = Z = 0 and W = 1.
            var T = mat[0, 0] + mat[1, 1] + mat[2, 2] + 1.0;

            //  The trace T must not be near zero
            if (T > 0.000001)
            {
                double s = 2.0 * Math.Sqrt(T);
                X = (mat[2, 1] - mat[1, 2]) / s;
                Y = (mat[0, 2] - mat[2, 0]) / s;
                Z = (mat[1, 0] - mat[0, 1]) / s;
                W = 0.25 * s;
            }
            else
            {
                // When W is near zero, the largest diagonal entry is used instead, which keeps s
                // well away from zero so the divisions stay accurate.
                if (mat[0, 0] > mat[1, 1] && mat[0, 0] > mat[2, 2])
                {
                    // Column 0:
                    var s = Math.Sqrt(1.0 + mat[0, 0] - mat[1, 1] - mat[2, 2]) * 2.0;
                    X = 0.25 * s;
                    Y = (mat[1, 0] + mat[0, 1]) / s;
                    Z = (mat[0, 2] + mat[2, 0]) / s;
                    W = (mat[2, 1] - mat[1, 2]) / s;
                }
                else if (mat[1, 1] > mat[2, 2])
                {
                    // Column 1:
                    var s = Math.Sqrt(1.0 + mat[1, 1] - mat[0, 0] - mat[2, 2]) * 2.0;
                    X = (mat[1, 0] + mat[0, 1]) / s;
                    Y = 0.25 * s;
                    Z = (mat[2, 1] + mat[1, 2]) / s;
                    W = (mat[0, 2] - mat[2, 0]) / s;
                }
                else
                {
                    // Column 2:
                    var s = Math.Sqrt(1.0 + mat[2, 2] - mat[0, 0] - mat[1, 1]) * 2.0;
                    X = (mat[0, 2] + mat[2, 0]) / s;
                    Y = (mat[2, 1] + mat[1, 2]) / s;
                    Z = 0.25 * s;
                    W = (mat[1, 0] - mat[0, 1]) / s;
                }
            }
            // Renormalizes to absorb rounding in the input matrix; a zero norm leaves the
            // components unchanged.
            var norm = Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
            if (norm != 0.0)
            {
                X /= norm;
                Y /= norm;
                Z /= norm;
                W /= norm;
            }
            return new Quaternion(W, X, Y, Z);
        }
        public static Quaternion Identity = new Quaternion(1.0, 0.0, 0.0, 0.0);

        public Quaternion(double w, double x, double y, double z)
        {
            W = w;
            X = x;
            Y = y;
            Z = z;
        }

        public double W { get; private set; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public Matrix<double> Matrix
        {
            get
            {
                // Only the Identity instance itself takes this shortcut; another quaternion with
                // the same values goes through the dense formula and yields the same matrix.
                if (ReferenceEquals(this, Identity))
                {
                    return Matrix<double>.Build.SparseIdentity(3);
                }
                var result = Matrix<double>.Build.Dense(3, 3);
                // This is the rotation matrix of a unit quaternion and the inverse of
                // Create(Matrix); for a quaternion that is not normalized, the result is not a
                // pure rotation.
                result[0,0] = 1 - 2 * Y * Y - 2 * Z * Z;
                result[0,1] = 2 * X * Y - 2 * Z * W;
                result[0,2] = 2 * X * Z + 2 * Y * W;
                result[1,0] = 2 * X * Y + 2 * Z * W;
                result[1,1] = 1 - 2 * X * X - 2 * Z * Z; 
                result[1,2] = 2 * Y * Z - 2 * X * W;
                result[2,0] = 2 * X * Z - 2 * Y * W;
                result[2,1] = 2 * Y * Z + 2 * X * W;
                result[2,2] = 1 - 2 * X * X - 2 * Y * Y;
                return result;
            }
        }
    }

    public class RigidBodyTransform
    {
        public static RigidBodyTransform None = new RigidBodyTransform(Quaternion.Identity, Translation.Zero);

        public RigidBodyTransform(Quaternion rotation, Translation translation)
        {
            Rotation = rotation;
            Translation = translation;
        }

        public Quaternion Rotation { get; private set; }
        public Translation Translation { get; private set; }

    }
}
