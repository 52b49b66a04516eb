/*
 * Contract that maps a numeric value to a brush.
 */
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface IBrushSelector
    {
        Brush GetBrush(double value);
    }
}
