/*
 * Models a circular arc given by two endpoints, a radius, and direction and large-arc flags.
 * Create derives the center from the chord between the endpoints, then builds an axis-aligned
 * bounding box from the endpoints plus any of the four axis extreme points that pass an
 * orientation test. GetGeometry turns the same endpoints, radius and flags into a WPF
 * StreamGeometry arc placed relative to the layer origin.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public class ArcEntity : AutoCadEntity
    {
        public static ArcEntity Create(double x1, double y1, double x2, double y2, double radius, bool isClockwise, bool isLargeArc)
        {
            var result = new ArcEntity
            {
                StartPoint = new Point(x1, y1),
                EndPoint = new Point(x2, y2),
                Radius = radius,
                Clockwise = isClockwise,
                IsLargeArc = isLargeArc,
                Thickness = 1
            };

            // Half the chord vector from start to end. Its length is the distance from the chord
            // midpoint, computed next, to either endpoint.
            double HalfBPx = (x2 - x1) / 2;
            double HalfBPy = (y2 - y1) / 2;

            double MPx = x1 + HalfBPx;
            double MPy = y1 + HalfBPy;

            double mod2HalfBP = Math.Sqrt(HalfBPx * HalfBPx + HalfBPy * HalfBPy);

            // Distance from the chord midpoint to the center, by Pythagoras with the radius as
            // hypotenuse. When the radius is shorter than half the chord the square would be
            // negative, so it is clamped to zero and the center falls on the chord midpoint.
            double mod2PC = (radius * radius) - (mod2HalfBP * mod2HalfBP) < 0 ? 0 : Math.Sqrt((radius * radius) - (mod2HalfBP * mod2HalfBP));

            // The center sits on the perpendicular to the chord at its midpoint, and the flags
            // pick the side. Example: start (0,0), end (2,0) and radius √2 give midpoint (1,0) and
            // offset 1, so equal flags put the center at (1,1) and differing flags at (1,-1).
            // Start and end must differ: with equal points the divisor mod2HalfBP is zero and the
            // center coordinates come out NaN.
            if (isClockwise == isLargeArc)
            {
                // move the center to the left
                double cx = MPx - (mod2PC * HalfBPy) / mod2HalfBP;
                double cy = MPy + (mod2PC * HalfBPx) / mod2HalfBP;
                result.Center = new Point(cx, cy);
            }
            else
            {
                // move the center to the right
                double cx = MPx + (mod2PC * HalfBPy) / mod2HalfBP;
                double cy = MPy - (mod2PC * HalfBPx) / mod2HalfBP;
                result.Center = new Point(cx, cy);
            }
            // CalculateBounds reads Center, so it can only run after the center has been assigned
            // above.
            result.Bounds = CalculateBounds(result);

            return result;
        }

        /// <summary>
        /// Starts from the rectangle spanned by the two endpoints and grows it by the point at
        /// Radius from the center in each axis direction whose Orientation relative to the start
        /// and end vectors is positive.
        /// </summary>
        private static Rect CalculateBounds(ArcEntity arcEntity)
        {
            var center = arcEntity.Center;
            var result = new Rect(arcEntity.StartPoint, arcEntity.EndPoint);

            var up = new Vector(0, 1);
            var right = new Vector(1, 0);
            var down = new Vector(0, -1);
            var left = new Vector(-1, 0);

            // When Clockwise is set the two endpoint vectors are swapped, so the same
            // positive-orientation test serves both sweep directions.
            var start = arcEntity.Clockwise
                ? arcEntity.EndPoint - center
                : arcEntity.StartPoint - center;
            var end = arcEntity.Clockwise
                ? arcEntity.StartPoint - center
                : arcEntity.EndPoint - center;

            if (OrientationCalculation.Orientation(start, up, end) > 0)
            {
                result.Union(center + up * arcEntity.Radius);
            }

            if (OrientationCalculation.Orientation(start, right, end) > 0)
            {
                result.Union(center + right * arcEntity.Radius);
            }

            if (OrientationCalculation.Orientation(start, down, end) > 0)
            {
                result.Union(center + down * arcEntity.Radius);
            }

            if (OrientationCalculation.Orientation(start, left, end) > 0)
            {
                result.Union(center + left * arcEntity.Radius);
            }
            return result;
        }

        public Point Center { get; set; }

        public double Radius { get; set; }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        /// <summary>
        /// Signed angle in degrees from Vector2DExtensions.XAxis to the center-to-start vector, as
        /// returned by Vector.AngleBetween, so values lie between -180 and 180.
        /// </summary>
        public double StartAngleDegrees => Vector.AngleBetween(Vector2DExtensions.XAxis, StartPoint - Center);

        public double EndAngleDegrees => Vector.AngleBetween(Vector2DExtensions.XAxis, EndPoint - Center);

        public bool Clockwise { get; set; }

        public bool IsLargeArc { get; set; }

        public double Thickness { get; set; }

        public override Geometry GetGeometry(Point layerOrigin)
        {
            var geom = new StreamGeometry();
            using (var sgc = geom.Open())
            {
                var start = GetOffsetPoint(StartPoint, layerOrigin);
                var end = GetOffsetPoint(EndPoint, layerOrigin);
                sgc.BeginFigure(start, false, false);
                // Both arc radii are Radius with no rotation. IsLargeArc selects which of the two
                // possible arcs through the endpoints is drawn.
                sgc.ArcTo(end, new Size(Radius, Radius), 0, IsLargeArc,
                    Clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, false);
            }
            return geom;
        }
    }
}
