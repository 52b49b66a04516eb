// Stand-in for Autodesk AutoCAD (a CAD host): a 2D circular arc. Angles are radians measured from
// the reference vector, counterclockwise, or clockwise when IsClockWise is set.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public class CircularArc2d : Curve2d
    {
        public Point2d Center { get; }

        public double Radius { get; }

        public double StartAngle { get; }

        public double EndAngle { get; }

        public Vector2d ReferenceVector { get; }

        public bool IsClockWise { get; }

        public override Point2d StartPoint => PointAt(StartAngle);

        public override Point2d EndPoint => PointAt(EndAngle);

        private Point2d PointAt(double angle)
        {
            var length = ReferenceVector.Length;
            var ux = ReferenceVector.X / length;
            var uy = ReferenceVector.Y / length;
            var a = IsClockWise ? -angle : angle;
            var cos = Math.Cos(a);
            var sin = Math.Sin(a);
            return new Point2d(
                Center.X + Radius * (ux * cos - uy * sin),
                Center.Y + Radius * (ux * sin + uy * cos));
        }
    }
}
