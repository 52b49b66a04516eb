using System;
using System.Collections.Generic;
using ElleVo.MathEx.Geometry;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using static System.Math;
using CoordinateVector = MathNet.Numerics.LinearAlgebra.Vector<double>;
using ElleVo.Common.Coordinates;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Linq;
using Vector = System.Windows.Vector;

namespace ElleVo.MathEx
{
    /// <summary>
    /// Provides some basic vector constants for aide in navigation.
    /// </summary>
    public static class VectorConstants
    {
        /// <summary>
        /// A constant [1,0,0] vector.
        /// </summary>
        public static CoordinateVector XAxis() => CoordinateVector.Build.Dense(new double[] { 1, 0, 0 });

        /// <summary>
        /// A constant [0,1,0] vector.
        /// </summary>
        public static CoordinateVector YAxis() => CoordinateVector.Build.Dense(new double[] { 0, 1, 0 });

        /// <summary>
        /// A constant [0,0,1] vector.
        /// </summary>
        public static CoordinateVector ZAxis() => CoordinateVector.Build.Dense(new double[] { 0, 0, 1 });

        /// <summary>
        /// Gets the X axis constant.
        /// </summary>
        public static CoordinateVector UnitX { get; } = XAxis();

        /// <summary>
        /// Gets the Y axis constant.
        /// </summary>
        public static CoordinateVector UnitY { get; } = YAxis();

        /// <summary>
        /// Gets the Z axis constant.
        /// </summary>
        public static CoordinateVector UnitZ { get; } = ZAxis();
    }

    /// <summary>
    /// Defines collection extensions.
    /// </summary>
    public static class Extensions
    {
        #region Centroid Extensions

        /// <summary>
        /// Computes the center of gravity for a collection of coordinate vectors.
        /// </summary>
        public static CoordinateVector Centroid(this IList<CoordinateVector> points)
        {
            // Throws on an empty list. The first element is the starting value of the sum; if a
            // vector type overloads += in place, points[0] would be changed.
            CoordinateVector sum = points[0];

            for (int i = 1; i < points.Count; i++)
            {
                sum += points[i];
            }

            // Divides by the point count; for example, [0,0,0] and [2,4,6] give [1,2,3].
            return sum / points.Count;
        }
        #endregion

        #region Coordinate Extensions

        /// <summary>
        /// Translates a collection of coordinate vectors into a vector table subtracting the centroid from each record.
        /// </summary>
        public static Matrix<double> CenterPoints(this IList<CoordinateVector> points, CoordinateVector centroid)
        {
            // Each row holds one point minus the centroid, so the result has one row per point and
            // one column per coordinate.
            Matrix<double> A = Matrix<double>.Build.Dense(points.Count, centroid.Count);

            for (int r = 0; r < points.Count; r++)
            {
                CoordinateVector v = points[r] - centroid;

                for (int c = 0; c < centroid.Count; c++)
                    A[r, c] = v[c];
            }

            return A;
        }

        /// <summary>
        /// Translates a collection of coordinate vectors into a matrix, subtracting the centroid from each record.
        /// </summary>
        public static Matrix<double> CenterPointsTranspose(this IList<CoordinateVector> points, CoordinateVector centroid)
        {
            // Transposed layout: one column per point, so AT times its own transpose gives the
            // scatter matrix.
            Matrix<double> AT = Matrix<double>.Build.Dense(centroid.Count, points.Count);

            for (int r = 0; r < points.Count; r++)
            {
                CoordinateVector v = points[r] - centroid;

                for (int c = 0; c < centroid.Count; c++)
                    AT[c, r] = v[c];
            }

            return AT;
        }

        /// <summary>
        /// Translates a collection of coordinate vectors into a vector table subtracting the centroid from each record.
        /// </summary>
        public static IList<CoordinateVector> CenterPoints(this IList<CoordinateVector> points, out CoordinateVector center)
        {
            // find center of gravity
            CoordinateVector tempCenter = CoordinateVector.Build.Dense(points.First().Count);
            // Starts from a zero vector sized by the first point; First throws on an empty list,
            // and points of differing length throw when added.
            tempCenter = points.Aggregate(tempCenter, (current, point) => current + point);
            tempCenter /= points.Count;

            center = tempCenter;

            List<CoordinateVector> result = new List<CoordinateVector>(points.Count);
            // Subtracts the centroid from each point, so the returned list always sums to the zero
            // vector apart from rounding.
            result.AddRange(points.Select(point => point - tempCenter));

            return result;
        }

        /// <summary>
        /// Converts local level cartesian coordinate to a vector to aid in transformation.
        /// </summary>
        public static CoordinateVector ToVector(this Engineering3D value) => CoordinateVector.Build.Dense(new double[] { value.X.Metres, value.Y.Metres, value.Z.Metres });

        /// <summary>
        /// Converts 3D vector into a vector to aid in transformation.
        /// </summary>
        public static CoordinateVector ToVector(this Vector3D value) => CoordinateVector.Build.Dense(new double[] { value.X, value.Y, value.Z });

        /// <summary>
        /// Converts cartesian vector to local level cartesian coordinate to aid in transformation.
        /// </summary>
        public static Engineering3D ToEngineering3D(this CoordinateVector value) => new Engineering3D(ElleVo.Common.Units.Length.FromMetres(value[0]), ElleVo.Common.Units.Length.FromMetres(value[1]), ElleVo.Common.Units.Length.FromMetres(value[2]));

        /// <summary>
        /// Converts cartesian vector to local level cartesian 3D point to aid in transformation.
        /// </summary>
        public static Point3D ToPoint3D(this CoordinateVector value) => new Point3D(value[0], value[1], value[2]);

        /// <summary>
        /// Converts 2D cartesian vector to a 2D point.
        /// </summary>
        public static Point ToPoint(this CoordinateVector value) => new Point(value[0], value[1]);

        /// <summary>
        /// Converts cartesian vector to 3D optimized vector.
        /// </summary>
        public static Vector3D ToVector3D(this CoordinateVector value) => new Vector3D(value[0], value[1], value[2]);

        /// <summary>
        /// Converts 3D cartesian vector to 2D vector.
        /// </summary>
        public static Vector ToVectorXY(this CoordinateVector value) => new Vector(value[0], value[1]);
        #endregion

        #region Routines

        /// <summary>
        /// Returns the cross-terms from two vectors.
        /// </summary>
        public static CoordinateVector Cross(this CoordinateVector left, CoordinateVector right)
        {
            if (left.Count != 3 || right.Count != 3)
            {
                // Cross product is only defined for three-component vectors; all other lengths are
                // rejected before indexing.
                throw new Exception("Vectors must have a length of 3.");
            }

            CoordinateVector r = new DenseVector(3)
            {
                [0] = (left[1] * right[2] - left[2] * right[1]),
                [1] = (-left[0] * right[2] + left[2] * right[0]),
                [2] = (left[0] * right[1] - left[1] * right[0])
            };

            return r;
        }

        /// <summary>
        /// Returns the rotation matrix from vector a to vector b
        /// </summary>
        public static Matrix<double> RotationMatrixTo(this CoordinateVector a, CoordinateVector b)
        {
            // Assumes a and b are 3D vectors
            CoordinateVector v = Cross(a, b);
            // The norm of the cross product, which equals the sine of the angle between unit
            // vectors; it is used below to detect antiparallel vectors.
            double c = Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);

            // Assumes a and b are unit vectors
            double d = a.DotProduct(b);

            // Antiparallel vectors: rotate 180 degrees about an axis perpendicular to a.
            if (c == 0 && d < 0)
            {
                CoordinateVector axis = Cross(a, Abs(a[0]) < Abs(a[1]) ? VectorConstants.UnitX : VectorConstants.UnitY).Normalize(2);
                return 2d * axis.OuterProduct(axis) - DiagonalMatrix.CreateIdentity(3);
            }

            // Skew-symmetric matrix of v, so that s times x equals v cross x.
            DenseMatrix s = new DenseMatrix(3, 3)
            {
                [0, 1] = -v[2],
                [0, 2] = v[1],
                [1, 0] = v[2],
                [1, 2] = -v[0],
                [2, 0] = -v[1],
                [2, 1] = v[0]
            };

            // Rodrigues form I + s + s²/(1+d). Antiparallel vectors, where d is -1, are handled
            // above.
            return DiagonalMatrix.CreateIdentity(3) + s + (s * s * (1d / (1d + d)));
        }

        /// <summary>
        /// Fits a best-fit plane through the given points.
        /// 
        /// Fitting a plane to a point cloud using the Method of Eigenvectors&amp;Eigenvalues https://stackoverflow.com/questions/25971731/fitting-a-plane-to-a-point-cloud
        /// </summary>
        public static Plane FitPlane(this IList<CoordinateVector> points)
        {
            // Fewer than three points cannot define a plane; the determinant check below also
            // rejects collinear or repeated points.
            if (points.Count < 3)
                throw new InvalidOperationException("3 or more points are required to fit a plane");

            CoordinateVector centroid = points.Centroid();

            // Calc full 3 x 3 covariance matrix, excluding symmetries: https://en.wikipedia.org/wiki/Covariance_matrix

            double a = 0;
            // a..f are the six distinct entries of the symmetric 3x3 scatter matrix: xx, xy, xz,
            // yy, yz, zz.
            double b = a;
            double c = a;
            double d = a;
            double e = a;
            double f = a;

            foreach (CoordinateVector point in points)
            {
                CoordinateVector vecFromCentroid = point - centroid;

                a += vecFromCentroid[0] * vecFromCentroid[0];
                b += vecFromCentroid[0] * vecFromCentroid[1];
                c += vecFromCentroid[0] * vecFromCentroid[2];
                d += vecFromCentroid[1] * vecFromCentroid[1];
                e += vecFromCentroid[1] * vecFromCentroid[2];
                f += vecFromCentroid[2] * vecFromCentroid[2];
            }

            // https://stackoverflow.com/questions/14944863/how-plane-is-form-of-3-3-points-in-pcl-library
            // https://stackoverflow.com/questions/64942011/plane-fitting-from-3dpoints-and-its-orientation-in-dart

            // This uses Cramer's rule to calculate the vector normal to the best-fit plane.

            // By Cramer's rule, we compute the final normal vector as follows:
            double detx = d * f - e * e;
            // Each determinant is a 2x2 minor taken with one normal component fixed at 1; the
            // largest minor gives the best-conditioned solve.
            double dety = a * f - c * c;
            double detz = a * d - b * b;

            double max = Max(detx, Max(dety, detz));

            // Written as !(max > 0) so that NaN from non-finite input is rejected along with zero
            // or negative values.
            if (!(max > 0))
                throw new InvalidOperationException("Cannot calculate plane: The points don't span a plane");

            Vector3D vecNormal;

            // Fixing the component whose minor is largest avoids solving with a near-singular
            // system when the normal lies close to an axis.
            if (max == detx)
            {
                double y = (c * e - b * f) / detx;
                double z = (b * e - c * d) / detx;
                vecNormal = new Vector3D(1, y, z);
            }
            else if (max == dety)
            {
                double x = (e * c - b * f) / dety;
                double z = (b * c - e * a) / dety;
                vecNormal = new Vector3D(x, 1, z);
            }
            else
            {
                double x = (e * b - c * d) / detz;
                double y = (c * b - e * a) / detz;
                vecNormal = new Vector3D(x, y, 1);
            }

            // Scales the normal to length 1; its sign depends on which component was fixed to 1,
            // so the direction is not consistent between calls.
            vecNormal.Normalize();

            // we have our normal; now create a plane

            return new Plane(centroid.ToPoint3D(), vecNormal);
        }

        /// <summary>
        /// Restore euclidean (non-homogenous) coordinates straight from homogeneous coordinates.
        /// (Divides x, y, and z coordinates by the w coordinate, but NOT the w coordinate itself.)
        /// </summary>
        public static Matrix<double> Euclidian(this Matrix<double> h)
        {
            // Column 3 holds w, and each x, y, z is divided by it row by row; a zero w gives
            // infinity or NaN. The result keeps only three columns.
            Vector<double> w = h.Column(3);
            return DenseMatrix.OfColumnVectors(new Vector<double>[] { h.Column(0) / w, h.Column(1) / w, h.Column(2) / w });
        }

        /// <summary>
        /// Select a subset of the rows of an existing matrix using a given set of indices
        /// </summary>
        public static Matrix<double> OfIndices(this Matrix<double> input, List<int> indices)
        {
            List<Vector<double>> rows = new List<Vector<double>>(indices.Count);

            // Indices may repeat and come in any order; the rows appear in the same order, and an
            // out-of-range index throws.
            foreach (int i in indices)
                rows.Add(input.Row(i));

            return DenseMatrix.OfRowVectors(rows);
        }

        /// <summary>
        /// Make a copy of this euclidian-coordinate matrix in homogenous coordinates:
        /// each (x, y, z) vector becomes a homegenous coordinate (x, y, z, w) with the same w.
        /// </summary>
        public static Matrix<double> Homogoneous(this Matrix<double> euc)
        {
            // The matrix is filled with 1 first, so after the first three columns are copied in,
            // column 3 stays w = 1. Input must have at most 4 columns.
            DenseMatrix h = DenseMatrix.Create(euc.RowCount, 4, 1);
            h.SetSubMatrix(0, 0, euc);
            return h;
        }
        #endregion
    }
}
