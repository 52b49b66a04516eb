/*
 * Extension helpers for the relative-position models. They give the geodesic azimuth between
 * geographic points and the mean of WPF 2D, WPF 3D or MathNet point lists. They also turn point
 * lists into matrices with one row per point offset from a given centroid, and convert between WPF
 * points, engineering coordinates and MathNet vectors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.RelativePosition.Models
{
    internal static class Extensions
    {
        /// <summary>
        /// Solves the inverse geodesic problem in the registered system whose code matches start's
        /// CRS code, or in the working CRS when start has none; end's CRS is not checked, and First
        /// throws when no registered system matches.
        /// </summary>
        public static Angle AzimuthTo(this Geographic2D start, Geographic2D end)
        {
            IGeographic2DCrs crs = start.CrsCode != EpsgCrsType.None ? Geodesy.Instance.Geographic2DSystems.First(i => i.Geog2DCrsCode == start.CrsCode) : Geodesy.Instance.Working;
            return crs.Inverse(start, end).Bearing;
        }

        /// <summary>
        /// Arithmetic mean per axis: (0,0,0) and (2,4,6) give (1,2,3). An empty list divides zero
        /// by zero, so every coordinate comes out NaN.
        /// </summary>
        public static Point3D Centroid(this IList<Point3D> points)
        {
            var x = 0D;
            var y = 0D;
            var z = 0D;
            foreach (var point in points)
            {
                x += point.X;
                y += point.Y;
                z += point.Z;
            }

            return new Point3D(x / points.Count, y / points.Count, z / points.Count);
        }

        public static Point Centroid(this IList<Point> points)
        {
            var x = 0D;
            var y = 0D;
            foreach (var point in points)
            {
                x += point.X;
                y += point.Y;
            }

            return new Point(x / points.Count, y / points.Count);
        }

        /// <summary>
        /// Sums from the first vector, so the result has that vector's length, then divides by the
        /// count; an empty list fails at points[0] instead of giving NaN.
        /// </summary>
        public static Vector<double> Centroid(this IList<Vector<double>> points)
        {
            var centroid = points[0];
            for (var i = 1; i < points.Count; i++)
            {
                centroid += points[i];
            }

            return centroid / points.Count;
        }

        /// <summary>
        /// Row i is points[i] minus centroid: points (1,2) and (3,4) with centroid (2,3) give rows
        /// (-1,-1) and (1,1).
        /// </summary>
        public static Matrix<double> CenterPoints(this IList<Point> points, Point centroid)
        {
            Matrix<double> matrix = Matrix<double>.Build.Dense(points.Count, 2);
            for (int i = 0; i < points.Count; i++)
            {
                Vector vector = points[i] - centroid;
                matrix[i, 0] = vector.X;
                matrix[i, 1] = vector.Y;
            }

            return matrix;
        }

        public static Matrix<double> CenterPoints(this IList<Point3D> points, Point3D centroid)
        {
            Matrix<double> matrix = Matrix<double>.Build.Dense(points.Count, 3);
            for (int i = 0; i < points.Count; i++)
            {
                Vector3D vector = points[i] - centroid;
                matrix[i, 0] = vector.X;
                matrix[i, 1] = vector.Y;
                matrix[i, 2] = vector.Z;
            }

            return matrix;
        }

        /// <summary>
        /// The column count is the centroid's length, and row i copies points[i] minus centroid
        /// entry by entry.
        /// </summary>
        public static Matrix<double> CenterPoints(this IList<Vector<double>> points, Vector<double> centroid)
        {
            Matrix<double> matrix = Matrix<double>.Build.Dense(points.Count, centroid.Count);
            for (var i = 0; i < points.Count; i++)
            {
                Vector<double> vector = points[i] - centroid;
                for (var j = 0; j < centroid.Count; j++)
                {
                    matrix[i, j] = vector[j];
                }
            }

            return matrix;
        }

        public static Vector<double> ToVector(this Point3D point)
        {
            return Vector<double>.Build.Dense(new[] { point.X, point.Y, point.Z });
        }

        public static Vector<double> ToVector2D(this Point3D point)
        {
            return Vector<double>.Build.Dense(new[] { point.X, point.Y });
        }
        
        public static Vector<double> ToVector(this Point point)
        {
            return Vector<double>.Build.Dense(new[] { point.X, point.Y });
        }
        
        /// <summary>
        /// Entries are X, Y, Z in metres, the order ToEngineering3D reads back.
        /// </summary>
        public static Vector<double> ToVector(this Engineering3D value)
        {
            return Vector<double>.Build.Dense(new[] { value.X.Metres, value.Y.Metres, value.Z.Metres });
        }

        /// <summary>
        /// Only entries 0 to 2 are read, as metres; extra entries are ignored.
        /// </summary>
        public static Engineering3D ToEngineering3D(this Vector<double> value)
        {
            return new Engineering3D(Length.FromMetres(value[0]), Length.FromMetres(value[1]), Length.FromMetres(value[2]));
        }
    }
}
