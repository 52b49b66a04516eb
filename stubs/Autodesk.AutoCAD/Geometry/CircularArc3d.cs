// Stand-in for Autodesk AutoCAD (a CAD host): a circular arc in 3D. Angles are radians measured
// from the reference vector, counterclockwise about the normal.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public class CircularArc3d
    {
        public CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Normal = normal.GetNormal();
            ReferenceVector = referenceVector.GetNormal();
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point3d Center { get; }

        public Vector3d Normal { get; }

        public Vector3d ReferenceVector { get; }

        public double Radius { get; }

        public double StartAngle { get; }

        public double EndAngle { get; }

        public Point3d StartPoint => PointAt(StartAngle);

        public Point3d EndPoint => PointAt(EndAngle);

        private Point3d PointAt(double angle)
        {
            var v = ReferenceVector.RotateBy(angle, Normal).MultiplyBy(Radius);
            return new Point3d(Center.X + v.X, Center.Y + v.Y, Center.Z + v.Z);
        }
    }
}
