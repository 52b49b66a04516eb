/*
 * Draws a rotated ellipse on the map and, when zoomed in far enough, annotates it with its two
 * semi-axes, their lengths and a free-text label. Render builds one transform that rotates by the
 * negative of Rotation and moves the origin to the centre in view coordinates, so every shape and
 * text is laid out around a local origin at the ellipse centre. UpdateConfig copies display
 * settings from a config object after the base class applies its share.
 */
using ElleVo.Common.Units;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps
{
    public class MapAnnotatedEllipseEntity : MapEllipseEntity
    {
        /// <summary>
        /// Sets the defaults: the outline shows at scale 0.3 or more, but the annotations need a
        /// scale above 10.
        /// </summary>
        public MapAnnotatedEllipseEntity(Map map, Helpers loadHelper = null, object tag = null) : base(map, loadHelper, tag)
        {
            IsTextVisible = true;
            Typeface = DefaultTypeFace;
            LabelBrush = Brushes.LimeGreen;
            Stroke = Brushes.Wheat;
            EmSize = 10;
            MinimumScale = 0.3;
            LabelMinimumScale = 10;
        }

        public bool IsTextVisible { get; set; }

        [DisplayName("Label")]
        public string Label { get; set; }

        [DisplayName("Label Brush")]
        public SolidColorBrush LabelBrush { get; set; }

        public Typeface Typeface { get; set; }

        public double EmSize { get; set; }

        public double LabelMinimumScale { get; set; }

        public override void Render(double scale)
        {
            if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale)
            {
                // Opening and closing an empty drawing context replaces any earlier drawing, so a
                // hidden or culled entity leaves nothing on screen.
                using (RenderOpen()) { }
                return;
            }

            Point c = MapToView(Centre);
            Matrix mr1 = CreateRotationMatrix(-Rotation);
            MatrixTransform mt1 = new MatrixTransform(mr1);

            Matrix m = mr1;
            m.OffsetX = c.X;
            m.OffsetY = c.Y;
            MatrixTransform mt = new MatrixTransform(m);

            //  draw the pen
            var thickness = Thickness / scale;
            var pen = new Pen(Stroke, thickness);
            if (DashStyle != null)
                pen.DashStyle = DashStyle;

            double aScaled = SemiMajorAxis * ScaleFactor;
            double bScaled = SemiMinorAxis * ScaleFactor;
            using (DrawingContext dc = RenderOpen())
            {
                dc.PushTransform(mt);
                dc.DrawEllipse(Foreground, pen, new Point(), aScaled, bScaled);
                // A null Label suppresses the axis lines and length texts as well, not only the
                // label text.
                if (IsTextVisible && scale > LabelMinimumScale && Label != null)
                {
                    // The semi-major axis runs along local +x and the semi-minor along local −y,
                    // so both lines start at the centre.
                    dc.DrawLine(pen, new Point(), new Point(aScaled, 0));
                    dc.DrawLine(pen, new Point(), new Point(0, -bScaled));

                    // EmSize is divided by scale like the pen thickness: EmSize 10 at scale 20
                    // gives 0.5.
                    var fontSize = EmSize / scale;
                    var aSize = string.Format("a = {0}", Length.FromProjected2D(aScaled).ToDistanceString());
                    var bSize = string.Format("b = {0}", Length.FromProjected2D(bScaled).ToDistanceString());
                    DrawText(dc, new Point(aScaled / 2, 0), aSize, fontSize, 0, PositionOrigin.BottomCenter, Typeface, LabelBrush);
                    // The b text is rotated 90 degrees so it follows the vertical semi-minor line.
                    DrawText(dc, new Point(0, -bScaled / 2), bSize, fontSize, 90, PositionOrigin.BottomCenter, Typeface, LabelBrush);
                    DrawText(dc, new Point(aScaled / 2, -bScaled / 2), Label, fontSize, 0, PositionOrigin.Center, Typeface, LabelBrush);
                }
                dc.Pop();
            }
        }

        public void UpdateConfig(AnnotatedEllipseEntityConfig config)
        {
            // A null config leaves every property unchanged; Typeface and Stroke are never set
            // from config.
            if (config != null)
            {
                base.UpdateConfig(config);
                Label = config.Ellipse.Description;
                IsTextVisible = config.Text.IsVisible;
                LabelMinimumScale = config.Text.MinimumScale;
                LabelBrush = new SolidColorBrush(config.Text.Color);
                EmSize = config.Text.Size;
                MinimumScale = config.MinimumScale;
                MaximumScale = config.MaximumScale;
            }
        }
    }
}
