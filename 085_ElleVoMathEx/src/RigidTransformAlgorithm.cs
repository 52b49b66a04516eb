/*
 * Estimates the rotation R and translation t with R·a + t ≈ b for paired point lists. Two pairs
 * use an azimuth difference about the third axis; any other count uses an SVD of the centred
 * points.
 */
using System.Collections.Generic;
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace ElleVo.MathEx
{
    public class RigidTransformAlgorithm
    {
        /// <summary>
        /// finds rotation and translation that maps points in a to points in b
        /// </summary>
        public static void Algo(IList<Vector<double>> a, IList<Vector<double>> b, out Matrix<double> R,
            out Vector<double> t)
        {
            if (a.Count != b.Count)
            {
                throw new System.ArgumentException("a and b must be same length");
            }

            // Counts other than two, including zero or one, go to AlgoSvd.
            if (a.Count == 2)
            {
                AlgoLinear2D(a, b, out R, out t);
            }
            else
            {
                AlgoSvd(a, b, out R, out t);
            }
        }

        private static void AlgoSvd(IList<Vector<double>> a, IList<Vector<double>> b, out Matrix<double> R,
            out Vector<double> t)
        {
            var centroidA = a.Centroid();
            var ca = a.CenterPoints(centroidA);
            var centroidB = b.Centroid();
            var cb = b.CenterPoints(centroidB);
            // h is the transposed centred a times the centred b. R = V·Uᵀ from its SVD is the
            // rotation that best aligns the centred sets in the least-squares sense.
            var h = ca.Transpose().Multiply(cb);
            var svd = h.Svd(true);
            R = svd.VT.Transpose() * svd.U.Transpose();
            // A negative determinant means a reflection. Negating the last column of V restores determinant +1.
            if (R.Determinant() < 0)
            {
                // have to make sure R is a rotation matrix and not mirroring
                var v = svd.VT.Transpose();
                for (var j = 0; j < v.RowCount; j++)
                {
                    v[j, v.ColumnCount - 1] *= -1;
                }
                R = v * svd.U.Transpose();
            }

            // t moves the rotated centroid of a onto the centroid of b, since R·centroidA + t =
            // centroidB.
            t = -R.Multiply(centroidA) + centroidB;
        }

        private static void AlgoLinear2D(IList<Vector<double>> a, IList<Vector<double>> b, out Matrix<double> R,
            out Vector<double> t)
        {
            if (a.Count != 2 || b.Count != 2)
            {
                throw new System.ArgumentException("Algorithm is only valid for the 2D linear case");
            }

            var centroidA = a.Centroid();
            var centroidB = b.Centroid();
            // Azimuths are the atan2 of the first-component difference over the second, measured
            // from the second axis. Example: a step of (1, 0) gives 90° and (0, 1) gives 0°, so R
            // = Rotation.R3(−90°). Only the first two components are read, but R is 3×3, so the
            // centroids need three.
            var az  = Angle.FromRadians(System.Math.Atan2(a[1][0] - a[0][0], a[1][1] - a[0][1])).NormalizePositive();
            var az2 = Angle.FromRadians(System.Math.Atan2(b[1][0] - b[0][0], b[1][1] - b[0][1])).NormalizePositive();
            R = Rotation.R3(az2-az);
            t = -R.Multiply(centroidA) + centroidB;
        }
    }
}
