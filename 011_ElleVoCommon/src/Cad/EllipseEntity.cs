/*
 * Models a full ellipse by its center, major and minor radii, and a rotation in radians. Create
 * stores these values together with a square bounding box. GetGeometry draws the outline as two
 * half-ellipse arcs between the ends of the major axis.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public class EllipseEntity : AutoCadEntity
    {
        public static EllipseEntity Create(double x, double y, double majorRadius, double minorRadius, double rZ)
        {
            // The bounds are a square of side 2 × majorRadius around the center, ignoring minor
            // radius and rotation. It encloses the ellipse at any rotation as long as majorRadius
            // is non-negative and not smaller than minorRadius.
            return new EllipseEntity
            {
                Center = new Point(x, y),
                MajorRadius = majorRadius,
                MinorRadius = minorRadius,
                Rotation = rZ,
                Bounds = new Rect(new Point(x - majorRadius, y - majorRadius), new Point(x + majorRadius, y + majorRadius))
            };
        }

        public Point Center { get; set; }

        public double MajorRadius { get; set; }

        public double MinorRadius { get; set; }

        public double Rotation { get; set; }

        /// <summary>
        /// Vector from the center to one end of the major axis: the x-axis rotated by Rotation
        /// radians, scaled by MajorRadius.
        /// </summary>
        public Vector MajorAxis => Vector2DExtensions.RotateByRadians(Vector2DExtensions.XAxis, Rotation) * MajorRadius;

        public override Geometry GetGeometry(Point layerOrigin)
        {
            // Radii with magnitude below 0.001 are replaced by 0.001 so the arc size is never
            // zero. Larger negative values pass through unchanged.
            var majorRadius = Math.Abs(MajorRadius) < 0.001 ? 0.001 : MajorRadius;
            var minorRadius = Math.Abs(MinorRadius) < 0.001 ? 0.001 : MinorRadius;
            var size = new Size(majorRadius, minorRadius);
            var geom = new StreamGeometry();
            using (var sgc = geom.Open())
            {
                var temp = GetOffsetPoint(Center, layerOrigin);
                // The offsets to the major-axis ends use the unclamped MajorRadius. Example:
                // Rotation 0 and MajorRadius 5 put p1 five units left of the center and p2 five
                // units right.
                var offsetX = Math.Cos(this.Rotation) * this.MajorRadius;
                var offsetY = Math.Sin(this.Rotation) * this.MajorRadius;
                var p1 = new Point(temp.X - offsetX, temp.Y - offsetY);
                var p2 = new Point(temp.X + offsetX, temp.Y + offsetY);
                var rright = Rotation * 180.0 / Math.PI;
                // A single ArcTo cannot draw a closed ellipse because its start and end would
                // coincide. The figure is therefore two half arcs, p1 to p2 and back, each using
                // the rotation converted to degrees.
                sgc.BeginFigure(p1, false, true);
                sgc.ArcTo(p2, size, rright, false, SweepDirection.Clockwise,
                    true, false);
                sgc.ArcTo(p1, size, rright, false, SweepDirection.Clockwise,
                    true, false);
            }
            return geom;
        }
    }
}
