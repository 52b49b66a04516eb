/*
 * Holds the display settings for one map label: its text, alignment, colours, typeface and size,
 * and the scale range it is shown in. By default it is green text on a transparent background at
 * size 10.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps
{
    public class LabelGraphic
    {
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// The default scale range starts at 0.5 and has no upper bound, because MaximumScale
        /// defaults to positive infinity.
        /// </summary>
        public double MinimumScale { get; set; } = 0.5;

        public double MaximumScale { get; set; } = double.PositiveInfinity;

        public string Text { get; set; } = string.Empty;

        public TextAlignment TextAlignment { get; set; }

        public SolidColorBrush Foreground { get; set; } = Brushes.LimeGreen;

        public SolidColorBrush Background { get; set; }= Brushes.Transparent;

        public Typeface Typeface { get; set; } = MapEntity.DefaultTypeFace;

        public double EmSize { get; set; } = 10;

        public VerticalAlignment VerticalAlignment { get; set; }
    }
}
