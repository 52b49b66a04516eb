/*
 * Draws a colour-scale legend: a rectangle filled with a gradient brush, placed in the viewport by
 * a position origin and a margin. When Lower is below Upper, it adds NumLabels numeric labels,
 * evenly spaced from Lower at the bottom of the bar to Upper at the top. RangeScaler maps each
 * label index back to a value. A hidden legend clears its drawing instead of leaving the last one
 * in place.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps
{
    public class OverlayLegend : OverlayEntity
    {
        public PositionOrigin PositionOrigin { get; set; } = PositionOrigin.TopRight;

        public Thickness Margin { get; set; } = new Thickness(20, 50, 0, 0);

        public int Width { get; set; } = 50;

        public int Height { get; set; } = 200;

        public SolidColorBrush Stroke { get; set; } = Brushes.Transparent;

        public double Thickness { get; set; } = 1;

        public SolidColorBrush Foreground { get; set; } = Brushes.Gray;

        public Typeface Typeface { get; set; } = MapEntity.DefaultTypeFace;

        public double EmSize { get; set; } = 10;

        public string LabelFormat { get; set; } = "F2";

        public int NumLabels { get; set; } = 4;

        public OverlayLegend(Map map)
            : base(map) { }

        public LinearGradientBrush ColorMapLinearGradientBrush { get; set; }

        public double Lower { get; set; }

        public double Upper { get; set; }

        /// <summary>
        /// Example with the default TopRight origin and margin (20,50,0,0): y = 50. Center rows use
        /// (viewport height − legend height) / 2 − margin.Top, and bottom rows use viewport height
        /// − legend height − margin.Bottom.
        /// </summary>
        private static double GetYOrigin(PositionOrigin positionOrigin, double height, Rect rect, Thickness margin) =>
            positionOrigin switch
            {
                PositionOrigin.TopLeft => margin.Top,
                PositionOrigin.TopCenter => margin.Top,
                PositionOrigin.TopRight => margin.Top,
                PositionOrigin.Center => (rect.Height / 2.0) - (height / 2.0) - margin.Top,
                PositionOrigin.CenterRight => (rect.Height / 2.0) - (height / 2.0) - margin.Top,
                PositionOrigin.CenterLeft => (rect.Height / 2.0) - (height / 2.0) - margin.Top,
                PositionOrigin.BottomLeft => rect.Height - height - margin.Bottom,
                PositionOrigin.BottomCenter => rect.Height - height - margin.Bottom,
                PositionOrigin.BottomRight => rect.Height - height - margin.Bottom,
                _ => throw new ArgumentOutOfRangeException(nameof(positionOrigin), positionOrigin, null),
            };

        /// <summary>
        /// Example with TopRight, a viewport 800 wide, legend width 50 and margin.Right 0: x = 800
        /// − 50 − 0 = 750. Left columns use margin.Left, and center columns subtract margin.Left
        /// from the centred position.
        /// </summary>
        private static double GetXOrigin(PositionOrigin positionOrigin, double width, Rect rect, Thickness margin) =>
            positionOrigin switch
            {
                PositionOrigin.TopLeft => margin.Left,
                PositionOrigin.CenterLeft => margin.Left,
                PositionOrigin.BottomLeft => margin.Left,
                PositionOrigin.TopCenter => (rect.Width / 2.0) - (width / 2.0) - margin.Left,
                PositionOrigin.Center => (rect.Width / 2.0) - (width / 2.0) - margin.Left,
                PositionOrigin.BottomCenter => (rect.Width / 2.0) - (width / 2.0) - margin.Left,
                PositionOrigin.TopRight => rect.Width - width - margin.Right,
                PositionOrigin.CenterRight => rect.Width - width - margin.Right,
                PositionOrigin.BottomRight => rect.Width - width - margin.Right,
                _ => throw new ArgumentOutOfRangeException(nameof(positionOrigin), positionOrigin, null),
            };

        public override void Render()
        {
            if (this.Visibility != Visibility.Visible)
            {
                // Opening and closing an empty render context replaces the earlier content, so a
                // hidden legend draws nothing.
                using (RenderOpen())
                {
                }

                return;
            }

            var rect = this.Map.Viewport.Rect;

            var pen = new Pen(Stroke, this.Thickness);

            using (var context = RenderOpen())
            {
                var xOrigin = GetXOrigin(this.PositionOrigin, this.Width, rect, this.Margin);
                var yOrigin = GetYOrigin(this.PositionOrigin, this.Height, rect, this.Margin);

                var origin = new Point(xOrigin, yOrigin);

                var drawRect = new Rect(origin, new Vector(this.Width, this.Height));

                context.DrawRectangle(this.ColorMapLinearGradientBrush, pen, drawRect);

                // When Lower equals Upper, or exceeds it, only the bar is drawn, with no labels.
                if (this.Lower < this.Upper)
                {
                    // Labels start 5 pixels right of the bar, at its bottom edge.
                    var labelsOrigin = new Point(xOrigin + this.Width + 5, yOrigin + this.Height);

                    // Maps label index 0..NumLabels−1 onto Lower..Upper. Example with NumLabels 4,
                    // Lower 0 and Upper 30: the indices 0, 1, 2, 3 unscale to 0, 10, 20, 30.
                    var scaler = new RangeScaler(this.Lower, this.Upper, 0, this.NumLabels - 1, false);

                    // Both operands are int, so the spacing is truncated: Height 200 with 4 labels
                    // gives 66. NumLabels 1 divides by zero and throws.
                    var increment = this.Height / (this.NumLabels - 1);

                    for (var i = 0; i < this.NumLabels; i++)
                    {
                        var v = scaler.Unscale(i);
                        var label = v.ToString(this.LabelFormat);
                        // Each label is placed one increment higher than the last, so Lower sits
                        // at the bottom and Upper near the top.
                        var position = new Point(labelsOrigin.X, labelsOrigin.Y - (increment * i));
                        MapEntity.DrawText(
                            context,
                            position,
                            label,
                            this.EmSize,
                            0,
                            PositionOrigin.CenterLeft,
                            this.Typeface,
                            this.Foreground,
                            this.Map.Viewport.DpiScale.PixelsPerDip);
                    }
                }
            }
        }
    }
}
