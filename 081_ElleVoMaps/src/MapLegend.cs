/*
 * Draws a legend rectangle filled with a gradient brush, placed by its margin relative to the
 * drawing origin, and clears its drawing when hidden or below its minimum scale.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps
{
    public class MapLegend : MapEntity
    {
        public PositionOrigin PositionOrigin { get; set; } = PositionOrigin.TopRight;

        public Thickness Margin { get; set; } = new Thickness(20, 50, 0, 0);

        public int Width { get; set; } = 50;

        public int Height { get; set; } = 200;

        public SolidColorBrush Stroke { get; set; } = Brushes.Transparent;

        public double Thickness { get; set; } = 1;

        public MapLegend(Map map, object tag = null) : base(map, tag) { }

        public LinearGradientBrush ColorMapLinearGradientBrush { get; set; }

        public override void Render(double scale)
        {
            if (Visibility != Visibility.Visible || scale < MinimumScale)
            {
                using (RenderOpen()) { }
                return;
            }

            var thickness = Thickness / scale;
            var pen = new Pen(Stroke, thickness);

            using (DrawingContext dc = RenderOpen())
            {
                // Top margin and height are negated, so with the defaults the rectangle spans x 20
                // to 70 and y −50 to −250.
                var p1 = new Point(Margin.Left, -Margin.Top);
                var p2 = new Point(Margin.Left + Width, -(Margin.Top + Height));
                // Rect built from two points takes the smaller and larger coordinates itself, so
                // the reversed y order still gives a valid rectangle.
                dc.DrawRectangle(ColorMapLinearGradientBrush, pen, new Rect(p1, p2));
            }
        }
    }
}
