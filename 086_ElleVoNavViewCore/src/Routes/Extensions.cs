/*
 * Converts a CAD polyline into an ordered list of projected points. Flatten returns the node
 * positions directly when the polyline has no curves. Otherwise ToSegments turns each pair of
 * nodes into a straight or circular-arc segment, RouteHelpers.FlattenCurves breaks arcs into lines
 * within the tolerance, and the resulting line segments are chained into points.
 * CreateCircularCurve builds each arc from its chord end points, radius and turning direction.
 */
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.NavViewCore.Routes
{
    public static class Extensions
    {
        /// <summary>
        /// Finds the point where the tangents at bc and ec meet and passes it on with the two
        /// tangent vectors. alpha is half the central angle, m1 = r(1-cos α) is the sagitta and m2
        /// = r/cos α - r is the external distance. Their sum equals r·sin²α/cos α, which is the
        /// distance from the chord midpoint to that point. Example: r = 10, c = 10 gives α = 30°,
        /// m1 ≈ 1.34 and m2 ≈ 1.55, so iC is about 2.89 from the midpoint. A chord longer than
        /// 2·radius makes Asin return NaN.
        /// </summary>
        private static CircularCurve CreateCircularCurve(Point bc, Point ec, double radius, bool isCcw)
        {
            double c = Math.Sqrt((bc.X - ec.X) * (bc.X - ec.X) + (bc.Y - ec.Y) * (bc.Y - ec.Y));
            double alpha = Math.Asin(c / (2 * radius));
            double m1 = radius * (1 - Math.Cos(Math.Abs(alpha)));
            double m2 = radius * (1 / Math.Cos(Math.Abs(alpha))) - radius;
            Vector vE = ec - bc;
            vE.Normalize();
            Vector vN = vE.GetPerpendicular();
            if (isCcw)
                vN *= -1;
            Point iC = bc + c / 2 * vE + (m2 + m1) * vN;
            return new CircularCurve(iC.ToProjected2D(), bc - iC, ec - iC, Length.FromProjected2D(radius));
        }
        /// <summary>
        /// Non-line segments that remain after flattening are skipped by OfType. Consecutive
        /// segments are assumed to share end and start points.
        /// </summary>
        public static IEnumerable<Projected2D> Flatten(this PolylineEntity polyline, Length tolerance)
        {
            List<Projected2D> result = new List<Projected2D>();
            if (polyline.HasCurves)
            {
                var segments = RouteHelpers.FlattenCurves(polyline.ToSegments(), tolerance, Length.Empty);
                // Only the first line segment contributes its start point, so each shared vertex
                // appears once.
                bool bSOL = true;
                foreach (var segment in segments.OfType<LineSegment>())
                {
                    if (bSOL)
                    {
                        result.Add(segment.Start);
                        result.Add(segment.End);
                        bSOL = false;
                    }
                    else
                    {
                        result.Add(segment.End);
                    }
                }
            }
            else
                result.AddRange(polyline.Nodes.Select(i => ((Point)i).ToProjected2D()));
            return result;
        }
        /// <summary>
        /// Builds one segment for each consecutive node pair, so a list with fewer than two nodes
        /// gives an empty list. The radius stored on the start node shapes the span to the next
        /// node, and a positive sign means counterclockwise.
        /// </summary>
        private static IList<ISegment> ToSegments(this PolylineEntity polyline)
        {
            List<ISegment> result = new List<ISegment>();
            for (int i = 0; i < polyline.Nodes.Count - 1; i++)
            {
                PolylineNodeR s = polyline.Nodes[i];
                if (s.HasRadius)
                {
                    PolylineNodeR p = polyline.Nodes[i + 1];
                    bool isCounterClockwise = s.Radius > 0;
                    double radius = Math.Abs(s.Radius);
                    Point pStart = (Point)s;
                    Point pEnd = (Point)p;
                    // Determine the first curve as a function of chord length
                    double c = Math.Sqrt((pStart.X - pEnd.X) * (pStart.X - pEnd.X) +
                        (pStart.Y - pEnd.Y) * (pStart.Y - pEnd.Y));
                    double alpha = Math.Asin(c / (2 * radius));
                    // Near a semicircle cos α approaches zero, so m2 and the tangent intersection
                    // run off to infinity; the span is split into two quarter arcs instead.
                    if (Math.Abs(alpha).EQ(Math.PI / 2, (RealExtensions.Epsilon)0.001))
                    {
                        // Determine additional constant midpoint of line and point of tangency
                        double m1 = radius * (1 - Math.Cos(Math.Abs(alpha)));
                        Vector vE = pEnd - pStart;
                        vE.Normalize();
                        Vector vN = vE.GetPerpendicular();
                        if (isCounterClockwise)
                            vN *= -1;
                        // The offsets simplify to m1·vN, so pCmpy is the arc midpoint, one sagitta
                        // away from the chord midpoint. Each half then has α ≈ 45°.
                        Point pCmpy = pStart + c / 2 * vE + vN * -1 * (radius - m1) + vN * radius;
                        CircularCurve curve = CreateCircularCurve(pStart, pCmpy, radius, isCounterClockwise);
                        result.Add(new CircularCurveSegment(curve));
                        CircularCurve curve2 = CreateCircularCurve(pCmpy, pEnd, radius, isCounterClockwise);
                        result.Add(new CircularCurveSegment(curve2));
                    }
                    else
                    {
                        CircularCurve curve = CreateCircularCurve(pStart, pEnd, radius, isCounterClockwise);
                        result.Add(new CircularCurveSegment(curve));
                    }
                }
                else
                {
                    Point pStart = (Point)s;
                    Point pEnd = (Point)polyline.Nodes[i + 1];
                    result.Add(new LineSegment(pStart.ToProjected2D(), pEnd.ToProjected2D()));
                }
            }
            return result;
        }
    }
}
