/*
 * Turns jumper coordinates into 3D points for drawing. It produces absolute points from geographic
 * positions and heights, offsets from the first point, and a rounded path built from a quadratic
 * curve at each corner. All results are lazy iterators, so nothing runs until they are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.SubseaStructures.Models
{
    public static class JumperExtensions
    {
        /// <summary>
        /// Returns a point containing location for the supplied 2DCompounGeo point
        /// </summary>
        public static Point3D ToPoint3D(this CompoundGeo2D compoundGeo)
        {
            return compoundGeo.Geographic2D.ToPoint3D(compoundGeo.Vertical1D.Height);
        }

        /// <summary>
        /// Yields nothing for a null or empty list; otherwise one absolute point per coordinate, in
        /// order.
        /// </summary>
        public static IEnumerable<Point3D> ToAbsolutePoint3Ds(this IReadOnlyList<CompoundGeo2D> coordinates)
        {
            if (coordinates == null)
            {
                yield break;
            }
            if (coordinates.Count == 0)
            {
                yield break;
            }
            foreach (var coordinate in coordinates)
            {
                yield return coordinate.Geographic2D.ToPoint3D(coordinate.Vertical1D.Height);
            }
        }

        /// <summary>
        /// Every output is offset from the first point, not from the previous one, because last is
        /// set only once: (1,1,0), (3,1,0), (4,2,0) give (0,0,0), (2,0,0), (3,1,0).
        /// </summary>
        public static IEnumerable<Point3D> ToRelativePoint3Ds(this IEnumerable<Point3D> coordinates)
        {
            var first = true;
            Point3D? last = default;
            foreach (var coordinate in coordinates)
            {
                if (first)
                {
                    last = coordinate;
                    first = false;
                    yield return new Point3D(0, 0, 0);
                    continue;
                }

                if (last == null)
                {
                    continue;
                }

                yield return new Point3D(coordinate.X - last.Value.X, coordinate.Y - last.Value.Y,
                    coordinate.Z - last.Value.Z);
            }
        }

        public static IEnumerable<Point3D> ToRoundedPath3D(this IEnumerable<Point3D> coordinates, Length bendRadius)
        {
            var r = bendRadius.Projected2DValue;
            var points = new List<Point3D>();
            Point3D? last = null;
            Point3D? current = null;
            Point3D? next = coordinates.FirstOrDefault();
            if (!next.HasValue)
            {
                yield break;
            }
            // The control points are the first point, then three per interior corner (a point r
            // back toward the previous point, the corner itself, a point r toward the next point),
            // then the final point.
            points.Add(next.Value);
            foreach (var coordinate in coordinates.Skip(1))
            {
                last = current;
                current = next;
                next = coordinate;
                if (last.HasValue && current.HasValue && next.HasValue)
                {
                    var vectorBefore = last.Value - current.Value;
                    vectorBefore.Normalize();
                    points.Add(current.Value + vectorBefore * r);
                    points.Add(current.Value);
                    var vectorAfter = next.Value - current.Value;
                    vectorAfter.Normalize();
                    points.Add(current.Value + vectorAfter * r);
                }
            }

            // For n input points (n at least 2) this gives 2 + 3(n - 2) control points. The count
            // of 20 below is therefore reached only with eight input points, and any other count
            // yields nothing.
            points.Add(next.Value);

            if (points.Count == 20)
            {
                yield return points.First();
                // i visits the six corners at 1, 4, 7, 10, 13 and 16. points[i], points[i + 1] and
                // points[i + 2] are the approach point, the corner and the departure point of one
                // quadratic Bézier curve.
                for (var i = 1; i < 19; i += 3)
                {
                    // t starts at 0 and steps by 0.2 while below 1, so each curve starts at its
                    // approach point and stops short of its departure point. At t = 0.5 the
                    // weights are 0.25, 0.5 and 0.25.
                    for (var t = 0.0;  t < 1; t += 0.2)
                    {
                        var factoredPoint1 = points[i].Multiply((1 - t) * (1 - t));
                        var factoredPoint2 = points[i + 1].Multiply(2 * (1 - t) * t);
                        var factoredPoint3 = points[i + 2].Multiply(t * t);
                        yield return new Point3D(
                            factoredPoint1.X + factoredPoint2.X + factoredPoint3.X,
                            factoredPoint1.Y + factoredPoint2.Y + factoredPoint3.Y,
                            factoredPoint1.Z + factoredPoint2.Z + factoredPoint3.Z);
                    }
                }

                yield return points.Last();
            }

        }
    }
}
