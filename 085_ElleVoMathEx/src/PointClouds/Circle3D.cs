/*
 * Circle3D models a circle in 3D space as a center point, a normal vector and a radius, held as
 * seven separate doubles. The Center and Normal vectors and the seven-element coefficient vector
 * are rebuilt from those doubles on every read, and the two SetCoefficients overloads write them
 * back. DistanceToModel gives the Euclidean distance from a point to the nearest point on the
 * circle. Equality is either exact on all seven values, which GetHashCode matches, or within a
 * per-component tolerance.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.MathEx.PointClouds
{
    public class Circle3D : IEquatable<Circle3D>, IManifold
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double N_X { get; set; }
        public double N_Y { get; set; }
        public double N_Z { get; set; }
        public double Radius { get; set; }

        /// <summary>
        /// A new vector is built on each access, so changing the returned vector does not change
        /// the circle.
        /// </summary>
        public Vector<double> Center => new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new[] { X, Y, Z });

        public Vector<double> Normal => new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new[] { N_X, N_Y, N_Z });

        /// <summary>
        /// The order is center, radius, then normal, so the radius sits at index 3;
        /// SetCoefficients(Vector) reads the same order, so the two round-trip.
        /// </summary>
        public Vector<double> CoeficientsVector => new MathNet.Numerics.LinearAlgebra.Double.DenseVector(
        [
            X,
            Y,
            Z,
            Radius,
            N_X,
            N_Y,
            N_Z
        ]);

        public Vector<double>[] DefiningPoints { get; set; }

        /// <summary>
        /// The vector must have at least seven elements, laid out as in CoeficientsVector.
        /// </summary>
        public void SetCoefficients(Vector<double> c)
        {
            X = c[0];
            Y = c[1];
            Z = c[2];
            Radius = c[3];
            N_X = c[4];
            N_Y = c[5];
            N_Z = c[6];
        }

        /// <summary>
        /// https://stackoverflow.com/a/48226182
        /// </summary>
        public double DistanceToModel(Vector<double> p)
        {
            var cen = Center;
            var nrm = Normal;
            var r = Radius;
            // Dividing by the squared norm lets the normal be of any length: distP is the multiple
            // of the normal that removes the out-of-plane part. Example: center at the origin,
            // normal (0,0,2), radius 1, p = (3,0,4) gives distP = 8/4 = 2.
            double distP = (p - cen).DotProduct(nrm) / nrm.SquaredNorm();
            // This projects p onto the circle's plane; in the example, (3,0,4) - 2*(0,0,2) =
            // (3,0,0).
            Vector<double> projP = p - distP * nrm;
            // The nearest circle point lies along the in-plane direction from the center, scaled
            // to the radius; in the example this is (1,0,0), and the distance returned is
            // sqrt(4+16), about 4.47.
            Vector<double> P_proj = cen + r * (projP - cen).Normalized();
            double dist = (p - P_proj).L2Norm();
            return dist;
        }

        public bool IsOccluded(Vector<double> p, Vector<double> obs)
        {
            var diff = p - obs;
            var diff2 = obs - Center;
            // Returns true when the observer is closer to the circle's center than to p. Example:
            // obs at the origin, center 2 away and p 5 away gives true.
            return diff2.L2Norm() < diff.L2Norm();
        }

        public void SetCoefficients(
            Vector<double> center,
            double radius,
            Vector<double> normal
        )
        {
            X = center[0];
            Y = center[1];
            Z = center[2];
            Radius = radius;
            N_X = normal[0];
            N_Y = normal[1];
            N_Z = normal[2];
        }

        public bool Equals(Circle3D other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z) && N_X.Equals(other.N_X) &&
                   N_Y.Equals(other.N_Y) && N_Z.Equals(other.N_Z) && Radius.Equals(other.Radius);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Circle3D)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = X.GetHashCode();
                hashCode = (hashCode * 397) ^ Y.GetHashCode();
                hashCode = (hashCode * 397) ^ Z.GetHashCode();
                hashCode = (hashCode * 397) ^ N_X.GetHashCode();
                hashCode = (hashCode * 397) ^ N_Y.GetHashCode();
                hashCode = (hashCode * 397) ^ N_Z.GetHashCode();
                hashCode = (hashCode * 397) ^ Radius.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Each of the seven components must differ by strictly less than threshold, so a threshold
        /// of 0 never matches, not even an identical circle.
        /// </summary>
        public bool Equals(Circle3D other, double threshold)
        {
            return Math.Abs(other.X - X) < threshold &&
                   Math.Abs(other.Y - Y) < threshold &&
                   Math.Abs(other.Z - Z) < threshold &&
                   Math.Abs(other.Radius - Radius) < threshold &&
                   Math.Abs(other.N_X - N_X) < threshold &&
                   Math.Abs(other.N_Y - N_Y) < threshold &&
                   Math.Abs(other.N_Z - N_Z) < threshold;
        }

        public override string ToString()
        {
            // Uses the same field order as CoeficientsVector, rounded to four decimals in the
            // current culture.
            return $"{X:F4},{Y:F4},{Z:F4},{Radius:F4},{N_X:F4},{N_Y:F4},{N_Z:F4}";
        }

        public Circle3D()
        {
        }
    }
}
