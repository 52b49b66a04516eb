// Stand-in for Autodesk AutoCAD (a CAD host): base of the 2D curves of a hatch boundary.
namespace Autodesk.AutoCAD.Geometry
{
    public abstract class Curve2d
    {
        public abstract Point2d StartPoint { get; }

        public abstract Point2d EndPoint { get; }
    }
}
