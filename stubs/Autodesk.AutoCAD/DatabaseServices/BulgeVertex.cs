// Stand-in for Autodesk AutoCAD (a CAD host): a vertex of a polyline hatch loop with the bulge of the segment it starts.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BulgeVertex
    {
        public Point2d Vertex { get; set; }

        public double Bulge { get; set; }
    }
}
