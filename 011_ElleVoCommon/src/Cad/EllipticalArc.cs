/*
 * Models an elliptical arc given by its endpoints, radii, a rotation phi in radians, and direction
 * and large-arc flags. Create first recovers the center with CalculateCenter through the
 * endpoint-to-center conversion and stores it with the inputs. It then computes bounds from the
 * endpoints plus axis extreme points, which needs the center already set. GetGeometry emits the
 * same arc as a StreamGeometry relative to the layer origin, and the angle properties measure the
 * endpoints from the rotated major axis.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Cad
{
    public class EllipticalArc : AutoCadEntity
    {
        public static EllipticalArc Create(double x1, double y1, double x2, double y2, double rx, double ry, double phi,
            bool isClockwise, bool isLargeArc)
        {
            var center = CalculateCenter(x1, y1, x2, y2, rx, ry, phi, isClockwise, isLargeArc);

            var result = new EllipticalArc
            {
                Center = center,
                StartPoint = new Point(x1, y1),
                EndPoint = new Point(x2, y2),
                MajorRadius = rx,
                MinorRadius = ry,
                Rotation = phi,
                Clockwise = isClockwise,
                IsLargeArc = isLargeArc
            };

            result.Bounds = CalculateBounds(result);

            return result;
        }

        /// <summary>
        /// Same scheme as the circular arc's bounds: the endpoint rectangle is grown by a point at
        /// MajorRadius from the center in each axis direction that passes the Orientation test.
        /// MinorRadius and Rotation are not used here.
        /// </summary>
        private static Rect CalculateBounds(EllipticalArc arcEntity)
        {
            var center = arcEntity.Center;
            var result = new Rect(arcEntity.StartPoint, arcEntity.EndPoint);

            var up = new Vector(0, 1);
            var right = new Vector(1, 0);
            var down = new Vector(0, -1);
            var left = new Vector(-1, 0);

            var start = arcEntity.Clockwise
                ? arcEntity.EndPoint - center
                : arcEntity.StartPoint - center;
            var end = arcEntity.Clockwise
                ? arcEntity.StartPoint - center
                : arcEntity.EndPoint - center;

            if (OrientationCalculation.Orientation(start, up, end) > 0)
            {
                result.Union(center + up * arcEntity.MajorRadius);
            }

            if (OrientationCalculation.Orientation(start, right, end) > 0)
            {
                result.Union(center + right * arcEntity.MajorRadius);
            }

            if (OrientationCalculation.Orientation(start, down, end) > 0)
            {
                result.Union(center + down * arcEntity.MajorRadius);
            }

            if (OrientationCalculation.Orientation(start, left, end) > 0)
            {
                result.Union(center + left * arcEntity.MajorRadius);
            }
            return result;
        }

        // https://www.w3.org/TR/SVG/implnote.html

        /*
        Conversion from endpoint to center parameterization

        Given:
            (x1, y1), (x2, y2), fA, fS, rx, ry and phi

        Compute:
            cx, cy

        Step 1: Compute (x1', y1')
        */
        public static Point CalculateCenter(double x1, double y1, double x2, double y2, double rx, double ry, double phi, bool isClockwise, bool isLargeArc)
        {
            // Half the vector from end to start, rotated by -phi into the ellipse's own axes to
            // give (x1', y1').
            var dx2 = (x1 - x2) / 2;
            var dy2 = (y1 - y2) / 2;

            var x1p = Math.Cos(phi) * dx2 + Math.Sin(phi) * dy2;
            var y1p = -Math.Sin(phi) * dx2 + Math.Cos(phi) * dy2;

            /*
             Exception handling for degenerate ellipses.
            */
            if (rx.EQ(0, (RealExtensions.Epsilon)0.00001) || ry.EQ(0, (RealExtensions.Epsilon)0.00001))
            {
                // With a radius within 0.00001 of zero no ellipse fits, so the midpoint of the
                // endpoints is returned as the center.
                return new Point((x1 + x2) / 2, (y1 + y2) / 2);
            }

            // Ensure radii are positive
            if (rx < 0)
            {
                rx = -rx;
            }
            if (ry < 0)
            {
                ry = -ry;
            }

            // A value of sq at or above 1 means no ellipse with these radii passes through both
            // endpoints. Example: endpoints (0,0) and (2,0) with rx = ry = 2 and phi 0 give x1' =
            // -1, y1' = 0 and sq = 0.25, so the scaling branch is skipped.
            var sq = (x1p * x1p) / (rx * rx) + (y1p * y1p) / (ry * ry); // (F.6.6.2)

            double root_x;
            double root_y;
            // Once the radii are scaled up to just fit, the center lies exactly on the chord
            // midpoint, which root_x = 0 produces below.
            if (sq >= 1)
            {
                // If the radii are not large enough, they are scaled up to fit the arc
                rx = Math.Sqrt(sq) * rx; // Make x radius large enough
                ry = Math.Sqrt(sq) * ry; // Make y radius large enough
                root_x = 0;
            }
            else
            {
                // The flags choose which of the two mirror-image centers is used; equal flags take
                // the positive root.
                double sign = (isClockwise == isLargeArc) ? 1 : -1;
                // x is the radicand for the center offset. In the example above it is (16 - 0 - 4)
                // / (0 + 4) = 3, so root_x = √3.
                var x = (rx * rx * ry * ry - rx * rx * y1p * y1p - ry * ry * x1p * x1p) / (rx * rx * y1p * y1p + ry * ry * x1p * x1p);
                // A value within 1e-7 of zero is forced to exactly zero, so a tiny negative from
                // rounding never reaches Math.Sqrt, where it would give NaN.
                if (x.EQ(0, (RealExtensions.Epsilon)0.0000001))
                {
                    root_x = 0;
                }
                else
                {
                    root_x = sign * Math.Sqrt(x);
                }
            }

            // Step 2: Compute (cx', cy')
            root_y = rx * y1p / ry * root_x; // (F.6.5.2)
            // root_y, just computed, holds the center's x in the rotated frame and root_x2 its y.
            // Each is the root times a ratio of radii times the opposite endpoint coordinate. In
            // the example root_y = 0 and root_x2 = √3.
            var root_x2 = -ry * x1p / rx * root_x;

            // Step 3: Compute (cx, cy) from (cx', cy')
            x1 = (x1 + x2) / 2;
            y1 = (y1 + y2) / 2;
            // x1 and y1 now hold the chord midpoint. The rotated-frame center is turned back by
            // phi and moved onto that midpoint. The example ends at (0 - 0 + 1, 0 + √3 + 0) = (1,
            // √3), which lies 2 from both endpoints.
            var cx = Math.Cos(phi) * root_y + -Math.Sin(phi) * root_x2 + x1;
            var cy = Math.Sin(phi) * root_y + Math.Cos(phi) * root_x2 + y1;

            var result = new Point(cx, cy);
            return result;
        }

        public Point Center { get; set; }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        public double MajorRadius { get; set; }

        public double MinorRadius { get; set; }

        public double Rotation { get; set; }

        public bool Clockwise { get; set; }

        public bool IsLargeArc { get; set; }

        public Vector MajorAxis => Vector2DExtensions.RotateByRadians(Vector2DExtensions.XAxis, Rotation) * MajorRadius;

        /// <summary>
        /// Signed angles in degrees, between -180 and 180, from the rotated major axis to the
        /// center-to-endpoint vectors. The circular arc measures from the x-axis instead.
        /// </summary>
        public double StartAngleDegrees => Vector.AngleBetween(MajorAxis, StartPoint - Center);

        public double EndAngleDegrees => Vector.AngleBetween(MajorAxis, EndPoint - Center);

        public override Geometry GetGeometry(Point layerOrigin)
        {
            // Same 0.001 minimum as the full ellipse, so a zero radius never reaches ArcTo. The
            // rotation is converted from radians to degrees for the arc call.
            var majorRadius = Math.Abs(MajorRadius) < 0.001 ? 0.001 : MajorRadius;
            var minorRadius = Math.Abs(MinorRadius) < 0.001 ? 0.001 : MinorRadius;
            var size = new Size(majorRadius, minorRadius);
            var geom = new StreamGeometry();
            using (var sgc = geom.Open())
            {
                var start = GetOffsetPoint(StartPoint, layerOrigin);
                var end = GetOffsetPoint(EndPoint, layerOrigin);
                sgc.BeginFigure(start, false, false);
                sgc.ArcTo(end, size, Rotation * 180.0 / Math.PI, IsLargeArc,
                    Clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, false);
            }
            return geom;
        }
    }
}
