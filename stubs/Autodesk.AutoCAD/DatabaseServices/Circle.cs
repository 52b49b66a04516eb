// Stand-in for Autodesk AutoCAD (a CAD host): a circle.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Circle : Curve
    {
        public Point3d Center { get; set; }

        public double Radius { get; set; }

        public double Thickness { get; set; }

        public override bool Closed => true;

        /// <summary>
        /// The box of a circle in the XY plane.
        /// </summary>
        public override Extents3d? Bounds =>
            new Extents3d(new Point3d(Center.X - Radius, Center.Y - Radius, Center.Z), new Point3d(Center.X + Radius, Center.Y + Radius, Center.Z));

        public override string ToString() => Describe($"Center={F(Center)}\tRadius={F(Radius)}");
    }
}
