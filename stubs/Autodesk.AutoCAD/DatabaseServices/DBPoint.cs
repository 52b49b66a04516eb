// Stand-in for Autodesk AutoCAD (a CAD host): a point.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBPoint : Entity
    {
        public Point3d Position { get; set; }

        public double Thickness { get; set; }

        public override Extents3d? Bounds => new Extents3d(Position, Position);

        public override string ToString() => Describe($"Position={F(Position)}\tThickness={F(Thickness)}");
    }
}
