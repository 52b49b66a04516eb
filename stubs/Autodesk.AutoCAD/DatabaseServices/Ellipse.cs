// Stand-in for Autodesk AutoCAD (a CAD host): an ellipse or elliptical arc. Start and end angles are radians from the
// major axis, counterclockwise about the normal; the ratio of minor to major radius must lie in
// (0, 1], otherwise AutoCAD refuses it with eInvalidInput.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Ellipse : Curve
    {
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            if (!(radiusRatio > 0 && radiusRatio <= 1) || majorAxis.Length == 0)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Invalid ellipse.");
            }

            Center = center;
            Normal = unitNormal.GetNormal();
            MajorAxis = majorAxis;
            RadiusRatio = radiusRatio;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point3d Center { get; }

        public Vector3d Normal { get; }

        public Vector3d MajorAxis { get; }

        public double RadiusRatio { get; }

        /// <summary>
        /// Perpendicular to the major axis in the ellipse's plane, RadiusRatio times as long.
        /// </summary>
        public Vector3d MinorAxis => Normal.CrossProduct(MajorAxis).MultiplyBy(RadiusRatio);

        public double StartAngle { get; }

        public double EndAngle { get; }

        /// <summary>
        /// A full turn from start to end makes a closed ellipse.
        /// </summary>
        public override bool Closed => Math.Abs(Math.Abs(EndAngle - StartAngle) - 2 * Math.PI) < 1e-10;

        public Point3d StartPoint => PointAtAngle(StartAngle);

        public Point3d EndPoint => PointAtAngle(EndAngle);

        public override string ToString() =>
            Describe($"Center={F(Center)}\tMajorAxis={F(MajorAxis.X)},{F(MajorAxis.Y)},{F(MajorAxis.Z)}\tRatio={F(RadiusRatio)}\tStartAngle={F(StartAngle)}\tEndAngle={F(EndAngle)}");

        private Point3d PointAtAngle(double angle)
        {
            // The point whose direction from the centre makes the given angle with the major
            // axis: parameter t with tan t = tan(angle) / ratio.
            var t = Math.Atan2(Math.Sin(angle), RadiusRatio * Math.Cos(angle));
            var major = MajorAxis.MultiplyBy(Math.Cos(t));
            var minor = MinorAxis.MultiplyBy(Math.Sin(t));
            return new Point3d(Center.X + major.X + minor.X, Center.Y + major.Y + minor.Y, Center.Z + major.Z + minor.Z);
        }
    }
}
