/*
 * Draws an axis marker at the entity's Origin: a red X axis and a green Y axis, each Length view
 * units long, optionally tipped with two-stroke arrowheads, plus an optional label laid along the
 * X axis. Only the X direction is stored, and it is normalized; the Y direction is derived from
 * it, so setting either axis turns both. Setters only store values, and each Render call redraws
 * the whole visual from them.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Maps
{
    public class MapAxisEntity : MapEntity
    {
        public MapAxisEntity(Map map, object tag = null)
            : base(map, tag)
        {
            // Defaults are a pen width of 1 before scaling, axes 1 view unit long, and barbs 0.2
            // long spanning 45 degrees in total, which is 22.5 degrees either side of the shaft.
            Thickness = 1;
            length = 1;
            arrowLength = 0.2;
            arrowAngle = Angle.FromDegrees(45);
        }

        public double Thickness { get; set; }

        public Vector XAxis
        {
            get { return xAxis; }
            set
            {
                if (xAxis == value) return;

                xAxis = value;
                xAxis.Normalize();
            }
        }

        public Vector YAxis
        {
            // Y is not stored: the getter takes the clockwise perpendicular of the X axis, and the
            // setter goes the other way, storing the counterclockwise perpendicular of the given
            // vector as XAxis.
            get { return xAxis.PerpendicularClockwise(); }
            set { XAxis = value.PerpendicularCounterClockwise(); }
        }

        public double Length
        {
            get { return length; }
            set
            {
                if (length == value) return;

                length = value;
            }
        }

        public double ArrowLength
        {
            get { return arrowLength; }
            set
            {
                if (arrowLength == value) return;

                arrowLength = value;
            }
        }

        public Angle ArrowAngle
        {
            get { return arrowAngle; }
            set
            {
                if (arrowAngle == value) return;

                arrowAngle = value;
            }
        }

        public override void Render(double scale)
        {
            // Any failed check leaves the visual empty rather than keeping an old drawing, so
            // hiding, culling, zooming below MinimumScale, or an invalid origin or axis all remove
            // the marker.
            if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale || Origin.Equals(PositionInvalid) || !xAxis.IsValid())
            {
                using (RenderOpen())
                {
                    // Empty block -> Clear.
                }
                return;
            }

            // With Thickness 1 and scale 4 the pen is 0.25 view units wide; Length and ArrowLength
            // are not divided by the scale.
            var thickness = Thickness / scale;

            var viewOrigin = MapToView(Origin);

            using (var dc = RenderOpen())
            {
                // X axis
                var viewEnd = viewOrigin + XAxis * Length;
                var pen = new Pen(Brushes.Red, thickness);
                dc.DrawLine(pen, viewOrigin, viewEnd);
                if (ArrowLength != 0)
                {
                    // Each barb starts at the tip and uses the axis direction rotated by plus or
                    // minus half the arrow angle and then inverted, giving one stroke on each side
                    // of the shaft.
                    var dir = XAxis.Rotate(ArrowAngle.Radians/2).Inverse();
                    dc.DrawLine(pen, viewEnd, viewEnd + dir*ArrowLength);
                    dir = XAxis.Rotate(-ArrowAngle.Radians/2).Inverse();
                    dc.DrawLine(pen, viewEnd, viewEnd + dir*ArrowLength);
                }
                DrawLabel(dc, scale, viewOrigin, XAxis);

                // Y axis
                viewEnd = viewOrigin + YAxis*Length;
                var pen2 = new Pen(Brushes.Green, thickness);
                dc.DrawLine(pen2, viewOrigin, viewEnd);
                if (ArrowLength != 0)
                {
                    var dir = YAxis.Rotate(ArrowAngle.Radians / 2).Inverse();
                    dc.DrawLine(pen2, viewEnd, viewEnd + dir * ArrowLength);
                    dir = YAxis.Rotate(-ArrowAngle.Radians / 2).Inverse();
                    dc.DrawLine(pen2, viewEnd, viewEnd + dir * ArrowLength);
                }
            }
        }

        private void DrawLabel(DrawingContext dc, double scale, Point viewOrigin, Vector dir)
        {
            if (string.IsNullOrEmpty(Label) || EmSize <= 0 || scale < TextMinimumScale)
            {
                return;
            }

            // AngleBetween returns degrees from -180 to 180, and negatives are moved to 0..360; a
            // downward (0, -1) direction gives -90, which becomes 270.
            var angle = Vector.AngleBetween(new Vector(1, 0), dir);
            if (angle < 0)
                angle += 360;

            PositionOrigin positionOrigin = PositionOrigin.BottomLeft;
            // Angles strictly between 90 and 270 are turned by 180 degrees and anchored top-right,
            // so the text keeps reading left to right; for (-1, 0), 180 becomes 0 with TopRight.
            if (angle > 90 && angle < 270)
            {
                angle = angle - 180;
                positionOrigin = PositionOrigin.TopRight;
            }

            // The font size is divided by the scale like the pen width, and the angle is negated
            // before it is passed on.
            DrawText(dc, viewOrigin, Label, EmSize / scale, -angle, positionOrigin,
                Typeface, TextForeground, 1, 4 / scale);
        }

        public string Label { get; set; } = string.Empty;

        public SolidColorBrush TextForeground { get; set; } = Brushes.GreenYellow;

        public double EmSize { get; set; } = 9;

        public double TextMinimumScale { get; set; } = 15;

        public Typeface Typeface { get; set; } = DefaultTypeFace;
        private Vector xAxis;
        private double length;
        private double arrowLength;
        private Angle arrowAngle;
    }
}
