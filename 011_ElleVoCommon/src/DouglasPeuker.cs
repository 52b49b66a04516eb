using System;
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.Cad;

namespace ElleVo.Common
{
    /// <summary>
    /// Douglas–Peucker line simplification. Each method returns the ascending indices of the
    /// points to keep, always the first and the last, such that no dropped point lies farther than
    /// the tolerance from the straight line between the kept points around it.
    /// </summary>
    public static class DouglasPeuker
    {
        public static IList<int> DouglasPeuckerReduction(IList<Point> points, double tolerance)
        {
            return DouglasPeuckerReduction(points, p => p.X, p => p.Y, tolerance);
        }

        public static IList<int> DouglasPeuckerReduction<T>(IList<T> items, Func<T, double> getX, Func<T, double> getY, double tolerance)
        {
            var points = new Point[items.Count];
            for (var i = 0; i < points.Length; i++)
            {
                points[i] = new Point(getX(items[i]), getY(items[i]));
            }

            return Reduce(points, null, tolerance);
        }

        /// <summary>
        /// Polyline nodes with arcs: an arc (a node with a radius, to the next node) counts with its
        /// mid point, so an arc is only dropped (and drawn as a straight line) while it bulges by
        /// no more than the tolerance. <paramref name="isYAxisInverted"/> tells that the nodes are
        /// in a coordinate system with Y pointing down, which turns the sense of the arcs.
        /// </summary>
        public static IList<int> DouglasPeuckerReduction(IList<PolylineNodeR> nodes, double tolerance, bool isYAxisInverted = false)
        {
            var points = new Point[nodes.Count];
            var arcMidPoints = new Point?[nodes.Count];
            for (var i = 0; i < nodes.Count; i++)
            {
                points[i] = (Point)nodes[i];
                if (i + 1 < nodes.Count && nodes[i].HasRadius)
                {
                    arcMidPoints[i] = ArcMidPoint(nodes[i], nodes[i + 1], isYAxisInverted);
                }
            }

            return Reduce(points, arcMidPoints, tolerance);
        }

        /// <summary>
        /// The point halfway along the arc from start to end, or null where the arc is not
        /// defined (coincident ends, or a chord longer than the diameter).
        /// </summary>
        private static Point? ArcMidPoint(PolylineNodeR start, PolylineNodeR end, bool isYAxisInverted)
        {
            if (start.DistanceTo(end).Equals(0d))
            {
                return null;
            }

            var centre = start.CenterOf(end, isYAxisInverted);
            if (double.IsNaN(centre.X) || double.IsNaN(centre.Y))
            {
                return null;
            }

            // The same sense of rotation as CenterOf: an inverted Y axis turns it round.
            var isCounterClockwise = start.IsCounterClockwise != isYAxisInverted;
            var startAngle = Math.Atan2(start.Y - centre.Y, start.X - centre.X);
            var endAngle = Math.Atan2(end.Y - centre.Y, end.X - centre.X);
            var sweep = endAngle - startAngle;
            if (isCounterClockwise)
            {
                while (sweep <= 0) sweep += 2 * Math.PI;
            }
            else
            {
                while (sweep >= 0) sweep -= 2 * Math.PI;
            }

            var midAngle = startAngle + sweep / 2;
            var radius = Math.Abs(start.Radius);
            return new Point(centre.X + radius * Math.Cos(midAngle), centre.Y + radius * Math.Sin(midAngle));
        }

        private static IList<int> Reduce(Point[] points, Point?[] arcMidPoints, double tolerance)
        {
            var count = points.Length;
            var keep = new bool[count];
            if (count > 0)
            {
                keep[0] = true;
                keep[count - 1] = true;
            }

            // Spans still to be tested, as (first, last) index pairs.
            var spans = new Stack<KeyValuePair<int, int>>();
            if (count > 2)
            {
                spans.Push(new KeyValuePair<int, int>(0, count - 1));
            }

            while (spans.Count > 0)
            {
                var span = spans.Pop();
                var first = span.Key;
                var last = span.Value;
                if (last - first < 2)
                {
                    // A single segment: nothing between its ends to drop.
                    continue;
                }

                var maxDistance = 0d;
                var split = -1;
                for (var i = first; i < last; i++)
                {
                    if (i > first)
                    {
                        var distance = DistanceToSegment(points[i], points[first], points[last]);
                        if (distance > maxDistance)
                        {
                            maxDistance = distance;
                            split = i;
                        }
                    }

                    var mid = arcMidPoints?[i];
                    if (mid.HasValue)
                    {
                        var distance = DistanceToSegment(mid.Value, points[first], points[last]);
                        if (distance > maxDistance)
                        {
                            maxDistance = distance;
                            // Split at an end of the arc that lies inside the span.
                            split = i > first ? i : i + 1;
                        }
                    }
                }

                if (split > first && split < last && maxDistance > tolerance)
                {
                    keep[split] = true;
                    spans.Push(new KeyValuePair<int, int>(first, split));
                    spans.Push(new KeyValuePair<int, int>(split, last));
                }
            }

            var indices = new List<int>();
            for (var i = 0; i < count; i++)
            {
                if (keep[i])
                {
                    indices.Add(i);
                }
            }

            return indices;
        }

        /// <summary>
        /// Distance from a point to the segment a-b; where a and b coincide (a closed ring), the
        /// distance to a.
        /// </summary>
        private static double DistanceToSegment(Point p, Point a, Point b)
        {
            var ab = b - a;
            var ap = p - a;
            var lengthSquared = ab.LengthSquared;
            if (lengthSquared.Equals(0d))
            {
                return ap.Length;
            }

            var t = Math.Max(0d, Math.Min(1d, (ap.X * ab.X + ap.Y * ab.Y) / lengthSquared));
            return (ap - t * ab).Length;
        }
    }
}
