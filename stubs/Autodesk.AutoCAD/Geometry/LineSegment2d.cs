// Stand-in for Autodesk AutoCAD (a CAD host): a bounded 2D line.
namespace Autodesk.AutoCAD.Geometry
{
    public class LineSegment2d : Curve2d
    {
        public override Point2d StartPoint { get; }

        public override Point2d EndPoint { get; }
    }
}
