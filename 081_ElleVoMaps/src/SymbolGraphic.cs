/*
 * Holds the display settings for a map symbol: its geometry and size units, its fill, stroke and
 * line thickness, its size, where its label sits relative to it, and the scale range it is shown
 * in. By default it is an empty geometry with a green outline and transparent fill, at size 10,
 * with the label to the centre-right.
 */
using System.Windows.Media;

namespace ElleVo.Maps
{
    public class SymbolGraphic
    {
        public bool IsVisible { get; set; } = true;

        public double MinimumScale { get; set; } = 0.5;

        public double MaximumScale { get; set; } = double.PositiveInfinity;

        public Geometry Geometry { get; set; } = Geometry.Empty;

        public SizeUnits SizeUnits { get; set; }

        public SolidColorBrush Fill { get; set; } = Brushes.Transparent;

        public SolidColorBrush Stroke { get; set; } = Brushes.LimeGreen;

        public double Thickness { get; set; } = 1;

        public double Size { get; set; } = 10;

        public PositionOrigin LabelOrigin { get; set; } = PositionOrigin.CenterRight;
    }
}
