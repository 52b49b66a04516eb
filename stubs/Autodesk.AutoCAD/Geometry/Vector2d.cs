// Stand-in for Autodesk AutoCAD (a CAD host): a 2D vector.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector2d
    {
        public double X { get; }

        public double Y { get; }

        public double Length => System.Math.Sqrt(X * X + Y * Y);
    }
}
