// Stand-in for Autodesk AutoCAD (a CAD host): a line.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Line : Curve
    {
        public Line()
        {
        }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            StartPoint = pointer1;
            EndPoint = pointer2;
        }

        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        public double Thickness { get; set; }

        public override Extents3d? Bounds
        {
            get
            {
                var extents = new Extents3d(StartPoint, StartPoint);
                extents.AddPoint(EndPoint);
                return extents;
            }
        }

        public override string ToString() => Describe($"Start={F(StartPoint)}\tEnd={F(EndPoint)}\tThickness={F(Thickness)}");
    }
}
