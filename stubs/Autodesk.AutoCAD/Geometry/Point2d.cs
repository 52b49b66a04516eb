// Stand-in for Autodesk AutoCAD (a CAD host): a 2D point.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }

        public override string ToString() => $"({X},{Y})";
    }
}
