/*
 * An immutable point with Length coordinates and a colour. XValue and YValue expose the
 * coordinates' DistanceValue as doubles, and Brush builds a new SolidColorBrush from Color on
 * every read.
 */
using System.Windows.Media;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PemsChartAlignmentPoint : IPemsChartAlignmentPoint
    {
        public PemsChartAlignmentPoint(Length x, Length y, Color color)
        {
            this.X = x;
            this.Y = y;
            this.Color = color;
        }

        public Length X { get; }

        public Length Y { get; }

        public double XValue => X.DistanceValue;

        public double YValue => Y.DistanceValue;

        public Color Color { get; }

        public SolidColorBrush Brush => new SolidColorBrush(this.Color);
    }
}
