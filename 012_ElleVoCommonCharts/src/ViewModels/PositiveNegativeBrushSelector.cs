/*
 * Chooses a brush by sign. Zero and above get PositiveBrush, and anything else, NaN included, gets
 * NegativeBrush.
 */
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PositiveNegativeBrushSelector : IBrushSelector
    {
        public Brush PositiveBrush { get; set; }
        public Brush NegativeBrush { get; set; }
        public Brush GetBrush(double value)
        {
            if (value >= 0)
            {
                return PositiveBrush;
            }

            return NegativeBrush;
        }
    }
}
