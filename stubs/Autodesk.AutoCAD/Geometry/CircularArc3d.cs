// Stand-in for Autodesk AutoCAD (a CAD host): a circular arc in 3D. Angles are radians measured
// from the reference vector, counterclockwise about the normal.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public class CircularArc3d
    {
        public Point3d Center { get; }

        public Vector3d Normal { get; }

        public Vector3d ReferenceVector { get; }

        public double Radius { get; }

        public double StartAngle { get; }

        public double EndAngle { get; }

        public Point3d EndPoint => PointAt(EndAngle);

        private Point3d PointAt(double angle)
        {
            var v = ReferenceVector.RotateBy(angle, Normal).MultiplyBy(Radius);
            return new Point3d(Center.X + v.X, Center.Y + v.Y, Center.Z + v.Z);
        }
    }
}
