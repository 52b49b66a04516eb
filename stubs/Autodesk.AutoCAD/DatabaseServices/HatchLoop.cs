// Stand-in for Autodesk AutoCAD (a CAD host): a boundary loop of a hatch: either a polyline (vertices with bulges) or a
// chain of 2D curves.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class HatchLoop
    {
        public bool IsPolyline => Polyline != null;

        public BulgeVertexCollection Polyline { get; }

        public Curve2dCollection Curves { get; }
    }
}
