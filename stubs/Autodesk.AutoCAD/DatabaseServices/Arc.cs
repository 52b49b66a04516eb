// Stand-in for Autodesk AutoCAD (a CAD host): a circular arc, running counterclockwise (about its normal, the Z axis
// here) from its start angle to its end angle, in radians.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Arc : Curve
    {
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            StartAngle = Normalize(startAngle);
            EndAngle = Normalize(endAngle);
        }

        public Point3d Center { get; set; }

        public double Radius { get; set; }

        /// <summary>
        /// Kept in [0, 2π), as AutoCAD keeps it.
        /// </summary>
        public double StartAngle { get; }

        public double EndAngle { get; }

        public Vector3d Normal { get; } = Vector3d.ZAxis;

        public double Thickness { get; set; }

        /// <summary>
        /// The swept angle, in (0, 2π].
        /// </summary>
        public double TotalAngle
        {
            get
            {
                var sweep = EndAngle - StartAngle;
                return sweep <= 0 ? sweep + 2 * Math.PI : sweep;
            }
        }

        public double Length => Radius * TotalAngle;

        public Point3d StartPoint => PointAtAngle(StartAngle);

        public Point3d EndPoint => PointAtAngle(EndAngle);

        public Point3d GetPointAtDist(double value) => PointAtAngle(StartAngle + value / Radius);

        public override string ToString() =>
            Describe($"Center={F(Center)}\tRadius={F(Radius)}\tStartAngle={F(StartAngle)}\tEndAngle={F(EndAngle)}");

        private Point3d PointAtAngle(double angle) =>
            new Point3d(Center.X + Radius * Math.Cos(angle), Center.Y + Radius * Math.Sin(angle), Center.Z);

        private static double Normalize(double angle)
        {
            var a = angle % (2 * Math.PI);
            return a < 0 ? a + 2 * Math.PI : a;
        }
    }
}
