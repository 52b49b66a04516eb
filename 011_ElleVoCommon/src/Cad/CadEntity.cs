using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using Matrix = System.Windows.Media.Matrix;


namespace ElleVo.Common.Cad
{
    

    public static class CurveApproximations
    {
        /// <summary>
        /// The segment count for a full 360° sweep is clamped to this range.
        /// </summary>
        private const int MinEllipsePoints = 36;
        private const int MaxEllipsePoints = 3600;

        #region Circle

        /// <summary>
        /// Gets the points approximating the specified circle.
        /// </summary>
        /// <param name="center">The center of the circle.</param>
        /// <param name="radius">The radius of the circle.</param>
        /// <param name="clockwise">if set to <c>true</c>, points are returned clockwise.</param>
        /// <param name="maxError">The maximum difference between a point on the approximation and a point on
        /// the actual circle.</param>
        public static List<Point> GetCircle(Point center, double radius, bool clockwise, double maxError)
        {
            return GetEllipticalArc(center, radius, radius, 0, 0, 360, clockwise, maxError);
        }

        /// <summary>
        /// Gets the points approximating the specified circle.
        /// </summary>
        /// <param name="circleEntity">The circle entity.</param>
        /// <param name="maxError">The maximum difference between a point on the approximation and a point on
        /// the actual circle.</param>
        /// 
        public static List<Point> GetCircle(CircleEntity circleEntity, double maxError)
        {
            // Circle entities are always produced clockwise.
            return GetEllipticalArc(circleEntity.Center, circleEntity.Radius, circleEntity.Radius, 0, 0, 360, true, maxError);
        }
        #endregion

        #region Arc

        /// <summary>
        /// Gets the points approximating the specified arc.
        /// </summary>
        /// <param name="center">The center of the arc.</param>
        /// <param name="radius">The radius of the arc.</param>
        /// <param name="startAngleDegrees">The start angle in degrees.</param>
        /// <param name="endAngleDegrees">The end angle in degrees.</param>
        /// <param name="clockwise">if set to <c>true</c>, points are returned clockwise.</param>
        /// <param name="maxError">The maximum difference between a point on the approximation and a point on
        /// the actual arc.</param>
        public static List<Point> GetArc(Point center, double radius, double startAngleDegrees,
            double endAngleDegrees, bool clockwise, double maxError)
        {
            return GetEllipticalArc(center, radius, radius, 0, startAngleDegrees, endAngleDegrees,
                clockwise, maxError);
        }
        /// <summary>
        /// Gets the points approximating the specified arc.
        /// </summary>
        /// <param name="arcEntity">The arc entity.</param>
        /// <param name="maxError">maximum difference between a point on the approximation and a point on
        /// the actual arc.</param>
        /// <returns></returns>
        public static List<Point> GetArc(ArcEntity arcEntity, double maxError)
        {
            return GetEllipticalArc(arcEntity.Center, arcEntity.Radius, arcEntity.Radius, 0, arcEntity.StartAngleDegrees,
                arcEntity.EndAngleDegrees, arcEntity.Clockwise, maxError);
        }

        #endregion

        #region Ellipse

        /// <summary>
        /// Gets the points approximating the specified ellipse.
        /// </summary>
        /// <param name="center">The center of the ellipse.</param>
        /// <param name="xAxisRadius">The radius of the hoizontal axis of the ellipse.</param>
        /// <param name="yAxisRadius">The radius of the vertical axis of the ellipse.</param>
        /// <param name="rotationRadians">The rotation of the ellipse horizontal axis relative to the x-axis, in
        /// radians.</param>
        /// <param name="clockwise">if set to <c>true</c>, points are returned clockwise.</param>
        /// <param name="maxError">The maximum difference between a point on the approximation and a point on
        /// the actual ellipse.</param>
        public static List<Point> GetEllipse(Point center, double xAxisRadius, double yAxisRadius,
            double rotationRadians, bool clockwise, double maxError)
        {
            return GetEllipticalArc(center, xAxisRadius, yAxisRadius, rotationRadians, 0, 360,
                clockwise, maxError);
           
        }

        /// <summary>
        /// Gets the points approximating the specified ellipse.
        /// </summary>
        /// <param name="ellipseEntity">The ellipse entity.</param>
        /// <param name="maxError">The maximum difference between a point on the approximation and a point on
        /// the actual ellipse.</param>
        public static List<Point> GetEllipse(EllipseEntity ellipseEntity, double maxError)
        {
            return GetEllipticalArc(ellipseEntity.Center, ellipseEntity.MajorRadius, ellipseEntity.MinorRadius,
                                    ellipseEntity.Rotation, 0.0, 360.0, true, maxError);
        }

        /// <summary>
        ///     Gets the points approximating the specified elliptical arc.
        /// </summary>
        /// <param name="center">The center of the ellipse.</param>
        /// <param name="xAxisRadius">The radius of the hoizontal axis of the ellipse.</param>
        /// <param name="yAxisRadius">The radius of the vertical axis of the ellipse.</param>
        /// <param name="rotationRadians">The rotation of the ellipse horizontal axis relative to the x-axis, in
        ///     radians.
        /// </param>
        /// <param name="startAngleDegrees">The start angle in degrees, relative to the ellipse's horizontal
        /// axis.</param>
        /// <param name="endAngleDegrees">The end angle in degrees, relative to the ellipse's horizontal axis.</param>
        /// <param name="clockwise">if set to <c>true</c>, points are returned clockwise.</param>
        /// <param name="maxError">The maximum difference between a point on the approximation and a point on
        /// the actual ellipse.</param>
        public static List<Point> GetEllipticalArc(Point center, double xAxisRadius, double yAxisRadius, 
            double rotationRadians, double startAngleDegrees, double endAngleDegrees, bool clockwise, double maxError)
        {
            // Validate
            if (double.IsNaN(maxError) || maxError <= 0)
                throw new ArgumentException("Invalid max error");
            if (double.IsNaN(xAxisRadius) || xAxisRadius <= 0)
                throw new ArgumentException("Invalid horizontal radius");
            if (double.IsNaN(yAxisRadius) || yAxisRadius <= 0)
                throw new ArgumentException("Invalid vertical radius");
            // The 10000 limit keeps the while loops that adjust the end angle to a bounded number
            // of turns.
            if (double.IsNaN(startAngleDegrees) || Math.Abs(startAngleDegrees) > 10000)
                throw new ArgumentException("Invalid start angle degrees");
            if (double.IsNaN(endAngleDegrees) || Math.Abs(endAngleDegrees) > 10000)
                throw new ArgumentException("Invalid end angle degrees");
            if (double.IsNaN(rotationRadians) || Math.Abs(rotationRadians) > 10000)
                throw new ArgumentException("Invalid rotation degrees");

            // Convert arc angles from elliptical angles (angles relative to the x axis) to parametric angles (angles
            // in the range [0-360] relative to the start angle).
            Func<double, double> ellipticalAngleToParametricAngle = (double angleDegrees) =>
            {
                var angle = angleDegrees * Math.PI / 180.0;
                var angleSin = Math.Sin(angle);
                var angleCos = Math.Cos(angle);
                // Turns a polar angle into the ellipse's parametric angle, so the start and end
                // points land on the ellipse at the requested directions.
                var z = (xAxisRadius * yAxisRadius) / Math.Sqrt(xAxisRadius * xAxisRadius * angleSin * angleSin + yAxisRadius * yAxisRadius * angleCos * angleCos);
                return 180.0 / Math.PI * Math.Atan2(z * angleSin / yAxisRadius, z * angleCos / xAxisRadius);
            };

            var isEllipse = xAxisRadius.NE(yAxisRadius, (RealExtensions.Epsilon)0.0001);
            // A sweep of 360° ± 1e-6 counts as a closed figure. A conversion between two equal
            // angles would otherwise make the sweep collapse.
            var isClosed = Math.Abs(Math.Abs(endAngleDegrees - startAngleDegrees) - 360.0) < 0.000001;

            var cos = Math.Cos(rotationRadians);
            var sin = Math.Sin(rotationRadians);
            
            if (isEllipse)
            {
                startAngleDegrees = ellipticalAngleToParametricAngle(startAngleDegrees);
                endAngleDegrees = ellipticalAngleToParametricAngle(endAngleDegrees);
                if (isClosed)
                {
                    endAngleDegrees = clockwise ? startAngleDegrees - 360.0 : startAngleDegrees + 360.0;
                }
            }
        
            // Adjust end angle to be the smallest multiple of 360 degrees bigger than start angle.
            if (clockwise)
            {
                // After this loop the clockwise end is below the start, so the sweep is positive.
                // Equal angles become a full turn.
                while (endAngleDegrees >= startAngleDegrees)
                {
                    endAngleDegrees -= 360.0;
                }
            }
            else
            {
                while (endAngleDegrees <= startAngleDegrees)
                {
                    endAngleDegrees += 360.0;
                }
            }

            // Calculate angle of arc (sweep)
            var sweepDegrees = clockwise ? startAngleDegrees - endAngleDegrees : endAngleDegrees - startAngleDegrees;

            // Calculate segments and step
            var biggerRadius = Math.Max(xAxisRadius, yAxisRadius);
            var segments = MinEllipsePoints;
            // Below the bound, the Acos argument stays within (0, 1]. Above it, the minimum of 36
            // segments is kept.
            if (maxError < biggerRadius / 2.0) // If maxError is too large then math.acos could explode.
            {
                // A chord across angle θ deviates from the arc by r(1 - cos(θ/2)). For example, r
                // = 100 and maxError = 0.1 give θ ≈ 0.0894 rad and 71 segments.
                var segmentAngle = 2 * Math.Acos(1 - maxError / biggerRadius);
                segments = (int)Math.Ceiling(360.0 * Math.PI / 180.0 / segmentAngle);
                if (segments < MinEllipsePoints)
                {
                    segments = MinEllipsePoints;
                }
                else if (segments > MaxEllipsePoints)
                {
                    segments = MaxEllipsePoints;
                }
            }

            // Adjust number of segments for arc angle (arc should have at least 2 segments).
            int numPoints;
            // Sweeps of 359° and more keep the full count, so a near-full arc gets points for the
            // whole circle.
            if (sweepDegrees >= 359.0) // Full ellipse - don't adjust segments.
            {
                numPoints = segments;
            }
            else // Adjust for arc angle.
            {
                numPoints = (int)Math.Ceiling(segments * (sweepDegrees / 360.0));
                if (numPoints < 2)
                {
                    numPoints = 2;
                }
            }

            // Calculate points along the elliptical or elliptical arc
            var points = new List<Point>();
            // The loop runs to numPoints inclusive, so both endpoints are returned and a closed
            // shape repeats its first point.
            for (var n = 0; n <= numPoints; n++)
            {
                // Interpolate angle from start angle to end angle
                var angleRadians = (Math.PI / 180.0) *
                                   (startAngleDegrees + (endAngleDegrees - startAngleDegrees) * n / numPoints);

                // Calculate position from angle
                var x = xAxisRadius * Math.Cos(angleRadians);
                var y = yAxisRadius * Math.Sin(angleRadians);

                // Rotate if necessary
                
                if (rotationRadians != 0.0)
                {
                    var xp = x * cos - y * sin;
                    y = x * sin + y * cos;
                    x = xp;
                }

                // Move by center
                x += center.X;
                y += center.Y;

                // Add point
                points.Add(new Point(x, y));
            }

            return points;
        }

        #endregion
    }

    public static class ArcTessellation
    {
        public static IEnumerable<Point> TessellateArc(
            Point startPoint, Point endPoint,
            double rx, double ry,
            double rotationAngleRad,
            bool isLargeArc, bool isClockwise,
            double maxError)
        {
            // Calculate vector components
            double dx2 = (startPoint.X - endPoint.X) / 2.0;
            double dy2 = (startPoint.Y - endPoint.Y) / 2.0;

            var cosAngle = Math.Cos(rotationAngleRad);
            var sinAngle = Math.Sin(rotationAngleRad);

            // Moves the half-chord into the frame of the rotated ellipse.
            double x1 = cosAngle * dx2 + sinAngle * dy2;
            double y1 = -sinAngle * dx2 + cosAngle * dy2;

            // Scale radii if needed
            double radiiCheck = (x1 * x1) / (rx * rx) + (y1 * y1) / (ry * ry);
            // When the radii are too small to span the chord, they are scaled up evenly until the
            // chord just fits.
            if (radiiCheck > 1.0)
            {
                double scale = Math.Sqrt(radiiCheck);
                rx *= scale;
                ry *= scale;
            }

            // Compute transformed center
            double sq = rx * rx * ry * ry - rx * rx * y1 * y1 - ry * ry * x1 * x1;
            double denom = rx * rx * y1 * y1 + ry * ry * x1 * x1;
            // The Max(0, …) guards against tiny negative values from rounding. A zero-length chord
            // makes denom zero, and this result becomes NaN.
            double coef = Math.Sqrt(Math.Max(0, sq / denom));

            // The sign picks which of the two possible centres gives the requested arc size and
            // direction.
            double sign = isLargeArc == isClockwise ? -1 : 1;
            if (Math.Abs(sq) < 1e-10) sign = 1;

            double cxp = sign * (rx * y1) / ry * coef;
            double cyp = sign * (-ry * x1) / rx * coef;

            // Return to original coordinate system
            double cx = cosAngle * cxp - sinAngle * cyp + (startPoint.X + endPoint.X) / 2.0;
            double cy = sinAngle * cxp + cosAngle * cyp + (startPoint.Y + endPoint.Y) / 2.0;

            // Angle calculations
            double theta1 = Angle(1, 0, (x1 - cxp) / rx, (y1 - cyp) / ry);
            double deltaTheta = Angle((x1 - cxp) / rx, (y1 - cyp) / ry, (-x1 - cxp) / rx, (-y1 - cyp) / ry);

            if (!isClockwise && deltaTheta > 0) deltaTheta -= 2 * Math.PI;
            else if (isClockwise && deltaTheta < 0) deltaTheta += 2 * Math.PI;

            // Determine number of segments
            double radius = Math.Min(rx, ry); // worst-case curvature
            // The smaller radius is the worst case for the error. A maxError of 2r or more makes
            // Acos give NaN.
            double segmentAngle = 2 * Math.Acos(1 - maxError / radius);
            int segments = Math.Max(2, (int)Math.Ceiling(Math.Abs(deltaTheta) / segmentAngle));

            // Starts at i = 1, so the start point is not returned; the caller has to supply it.
            for (int i = 1; i <= segments; i++)
            {
                double t = theta1 + i * deltaTheta / segments;
                double x = cx + rx * Math.Cos(t) * cosAngle - ry * Math.Sin(t) * sinAngle;
                double y = cy + rx * Math.Cos(t) * sinAngle + ry * Math.Sin(t) * cosAngle;
                yield return new Point(x, y);
            }
        }

        private static double Angle(double ux, double uy, double vx, double vy)
        {
            double dot = ux * vx + uy * vy;
            double len = Math.Sqrt((ux * ux + uy * uy) * (vx * vx + vy * vy));
            double ang = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dot / len)));
            // The sign of the cross product gives the direction of the rotation from u to v.
            return (ux * vy - uy * vx < 0 ? -1 : 1) * ang;
        }
    }

    public static class BulgeTessellation
    {
        /// <summary>
        /// Generates points along a circular arc defined by a start point, end point, and bulge factor.
        /// </summary>
        /// <param name="startPoint">The starting point of the arc.</param>
        /// <param name="endPoint">The ending point of the arc.</param>
        /// <param name="bulge">The bulge factor of the arc (tan(θ/4)). Positive for counterclockwise, negative for clockwise.</param>
        /// <param name="maxError">Maximum allowed deviation from the true arc.</param>
        /// <returns>An enumerable of points along the tessellated arc.</returns>
        public static IEnumerable<Point> SegmentBulgeArc(Point startPoint, Point endPoint, double bulge, double maxError)
        {
            if (Math.Abs(bulge) < 1e-8)
            {
                // Treat as a straight segment
                yield return endPoint;
                yield break;
            }

            // 1. Calculate geometric properties of the bulge arc.
            var chord = endPoint - startPoint;
            var chordLength = chord.Length;
            var center = new Point((startPoint.X + endPoint.X) / 2, (startPoint.Y + endPoint.Y) / 2);
            // The sagitta is half-chord × bulge; the centre sits radius minus sagitta from the chord midpoint
            // along the normal. For bulge 1 with chord 2 the radius is 1 (c²/8h + h/2 = 4/8 + 0.5 = 1).
            var h = bulge * chordLength / 2;
            var normal = new Vector(-chord.Y, chord.X);
            normal.Normalize();
            var radius = ((chordLength * chordLength) / (8 * Math.Abs(h))) + (Math.Abs(h) / 2);
            Point arcCenter = center + (normal * (Math.Sign(h) * (radius - Math.Abs(h))));

            // 2. Calculate start and end angles.
            var startAngle = Math.Atan2(startPoint.Y - arcCenter.Y, startPoint.X - arcCenter.X);
            var endAngle = Math.Atan2(endPoint.Y - arcCenter.Y, endPoint.X - arcCenter.X);

            // DXF bulge is positive for counterclockwise, negative for clockwise.
            var isCounterClockwise = bulge > 0;
            // The modulo brings the sweep into [0, 2π). The sweep is always measured from the
            // start angle in the bulge's direction.
            var angleSweep = isCounterClockwise ? (endAngle - startAngle + 2 * Math.PI) % (2 * Math.PI) : (startAngle - endAngle + 2 * Math.PI) % (2 * Math.PI);

            // 3. Tessellate the arc.
            // Calculate the angle of each segment based on the maximum error (chord-to-arc deviation).
            var segmentAngle = 2 * Math.Acos(1 - maxError / radius);
            var numSegments = Math.Max(2, (int)Math.Ceiling(Math.Abs(angleSweep) / segmentAngle));

            // Starts at i = 0, so the start point is included, unlike the straight case above,
            // which returns only the end point.
            for (var i = 0; i <= numSegments; i++)
            {
                var fraction = (double)i / numSegments;
                var currentAngle = isCounterClockwise ? startAngle + (fraction * angleSweep) : startAngle - (fraction * angleSweep);

                var x = arcCenter.X + (radius * Math.Cos(currentAngle));
                var y = arcCenter.Y + (radius * Math.Sin(currentAngle));

                yield return new Point(x, y);
            }
        }

        /// <summary>
        /// Tessellate the arc defined by a start point, end point, and bulge.
        /// Returns points along the curve including the end point.
        /// </summary>
        public static IEnumerable<Point> TessellateBulge(Point startPoint, Point endPoint,
                                               Point center, double bulge, double radius, double maxError)
        {
            if (Math.Abs(bulge) < 1e-8)
            {
                // Treat as a straight segment
                yield return endPoint;
                yield break;
            }

            double startAngle = Math.Atan2(startPoint.Y - center.Y, startPoint.X - center.X);
            double endAngle = Math.Atan2(endPoint.Y - center.Y, endPoint.X - center.X);

            // Determine sweep direction
            double sweepAngle = endAngle - startAngle;
            // The sweep is forced to match the bulge sign. The radius passed in is trusted to
            // match the centre.
            if (bulge > 0 && sweepAngle < 0) sweepAngle += 2 * Math.PI;
            if (bulge < 0 && sweepAngle > 0) sweepAngle -= 2 * Math.PI;

            double angleStep = 2 * Math.Acos(1 - maxError / radius);
            int segments = Math.Max(2, (int)Math.Ceiling(Math.Abs(sweepAngle) / angleStep));

            // Generate points along the arc
            for (int i = 1; i <= segments; i++)
            {
                double t = startAngle + (i * sweepAngle / segments);
                double x = center.X + radius * Math.Cos(t);
                double y = center.Y + radius * Math.Sin(t);

                yield return new Point(x, y);
            }
        }
    }
}
