// Stand-in for Autodesk AutoCAD (a CAD host): a bounded 2D line.
namespace Autodesk.AutoCAD.Geometry
{
    public class LineSegment2d : Curve2d
    {
        private readonly Point2d startPoint;
        private readonly Point2d endPoint;

        public LineSegment2d(Point2d startPoint, Point2d endPoint)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public override Point2d StartPoint => startPoint;

        public override Point2d EndPoint => endPoint;
    }
}
