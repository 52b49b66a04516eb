/*
 * Keeps a polygon as an ordered list of 2-D vectors, with x at index 0 and y at index 1, and the
 * last vertex joined back to the first. Centroid, bounds and furthest-vertex distance are LINQ
 * reductions over the vertices, so they throw on an empty list. Overlap combines ray-casting
 * containment in both directions with pairwise edge-crossing tests built from side-of-line checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using ElleVo.MathEx.Geometry;
using ElleVo.Common.Extensions;
namespace ElleVo.MathEx.Geometry
{
    public class Polygon
    {
        public Polygon()
        {
            Points = new List<Vector<double>>();
        }

        public Polygon(List<Vector<double>> points)
        {
            // Stores the caller's list reference itself, so later changes made through either one
            // are seen by both.
            Points = points;
        }

        public void Add(Point point)
        {
            Points.Add(new DenseVector(new[] { point.X, point.Y }));
        }

        public List<Polygon> ExclusionZones { get; set; }
        public List<Vector<double>> Points { get; set; }

        public Vector<double> Centroid()
        {
            // Mean of the vertices, not the area centroid: (0,0),(2,0),(2,2),(0,2) gives (1,1),
            // but repeating one vertex would pull the result toward it.
            return new DenseVector(new[] { Points.Select(s => s[0]).Average(), Points.Select(s => s[1]).Average() });
        }

        public double CenterToFurthestVertex()
        {
            // Radius of the smallest circle about the vertex mean that encloses every vertex.
            return DistanceFromFurthestVertex(Centroid().ToPoint());
        }

        public double DistanceFromFurthestVertex(Point point)
        {
            return Points.Select(s => s.ToPoint().DistanceTo(point)).Max();
        }

        public double MinY()
        {
            return Points.Select(s => s[1]).Min();
        }

        public double MaxY()
        {
            return Points.Select(s => s[1]).Max();
        }

        public double MinX()
        {
            return Points.Select(s => s[0]).Min();
        }

        public double MaxX()
        {
            return Points.Select(s => s[0]).Max();
        }

        public double RangeY()
        {
            return MaxY() - MinY();
        }

        public double RangeX()
        {
            return MaxX() - MinX();
        }

        /// <summary>
        /// https://stackoverflow.com/questions/2833079/intersection-of-two-polygons-or-how-to-check-two-polygons-for-intersections
        /// </summary>
        public bool Overlap(Polygon other)
        {
            // Vertices are tested first, then each pair of edges is checked for a crossing.
            foreach (var p in other.Points) { if (Algorithms.IsPointInPolygonRayCasting(Points, p)) return true; }
            // Containment is checked both ways, so a polygon lying wholly inside the other is
            // caught even though none of their edges cross.
            foreach (var p in Points) { if (Algorithms.IsPointInPolygonRayCasting(other.Points, p)) return true; }
            for (int i = 0; i < Points.Count; i++)
            {
                for (int j = 0; j < other.Points.Count; j++)
                {
                    // The modulo wraps index Count-1 back to 0, adding each polygon's closing
                    // edge.
                    if (SegmentsCross(Points[i], Points[(i + 1) % Points.Count],
                        other.Points[j], other.Points[(j + 1) % other.Points.Count])) return true;
                }
            }
            return false;
        }

        private static bool SegmentsCross(Vector<double> a, Vector<double> b, Vector<double> c, Vector<double> d)
        {
            // Each segment's two endpoints must lie strictly on opposite sides of the other
            // segment's line.
            return OnOppositeSides(Algorithms.GetSideOfLine(c, d, a), Algorithms.GetSideOfLine(c, d, b))
                && OnOppositeSides(Algorithms.GetSideOfLine(a, b, c), Algorithms.GetSideOfLine(a, b, d));
        }

        private static bool OnOppositeSides(Algorithms.SideOfLine p, Algorithms.SideOfLine q)
        {
            // A point exactly on the line counts as not crossing, so edges that only touch or are
            // collinear give false here.
            return p != Algorithms.SideOfLine.On && q != Algorithms.SideOfLine.On && p != q;
        }

        public bool ContainsPoint(Vector<double> point)
        {
            return Algorithms.IsPointInPolygonRayCasting(Points, point);
        }

        public override string ToString()
        {
            if (Points.Any())
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (var p in Points)
                {
                    // Each vertex is written as x and y, tab-separated, in brackets followed by a
                    // comma, including after the last one.
                    sb.Append($"[{p[0]}\t{p[1]}],");
                }
                return sb.ToString();
            }

            return "Polygon (no points)";

        }

    }
}
