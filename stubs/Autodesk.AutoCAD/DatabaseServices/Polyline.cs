// Stand-in for Autodesk AutoCAD (a CAD host): a lightweight polyline in the XY plane; each vertex carries the bulge of
// the segment that starts at it (the tangent of a quarter of that segment's arc angle).
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Polyline : Curve
    {
        private readonly List<Vertex> vertices;

        public Polyline()
            : this(0)
        {
        }

        public Polyline(int vertices)
        {
            this.vertices = new List<Vertex>(vertices);
        }

        public int NumberOfVertices => vertices.Count;

        public new bool Closed { get; set; }

        public double Thickness { get; set; }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > vertices.Count)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Vertex index out of range.");
            }

            vertices.Insert(index, new Vertex(pt, bulge, startWidth, endWidth));
        }

        public Point2d GetPoint2dAt(int index) => vertices[index].Point;

        public double GetBulgeAt(int index) => vertices[index].Bulge;

        /// <summary>
        /// The box of the vertices; a bulged segment may reach past it.
        /// </summary>
        public override Extents3d? Bounds
        {
            get
            {
                if (vertices.Count == 0)
                {
                    return null;
                }

                var first = vertices[0].Point;
                var extents = new Extents3d(new Point3d(first.X, first.Y, 0), new Point3d(first.X, first.Y, 0));
                foreach (var v in vertices)
                {
                    extents.AddPoint(new Point3d(v.Point.X, v.Point.Y, 0));
                }

                return extents;
            }
        }

        public override string ToString() =>
            Describe($"Closed={Closed}\tThickness={F(Thickness)}\tVertices=" +
                     string.Join(";", vertices.Select(v => $"{F(v.Point.X)},{F(v.Point.Y)},{F(v.Bulge)}")));

        private struct Vertex
        {
            public Vertex(Point2d point, double bulge, double startWidth, double endWidth)
            {
                Point = point;
                Bulge = bulge;
                StartWidth = startWidth;
                EndWidth = endWidth;
            }

            public Point2d Point { get; }

            public double Bulge { get; }

            public double StartWidth { get; }

            public double EndWidth { get; }
        }
    }
}
