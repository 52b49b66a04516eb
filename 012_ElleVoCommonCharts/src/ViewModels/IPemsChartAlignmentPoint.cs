/*
 * A point with X and Y as lengths and as doubles, plus a colour.
 */
using ElleVo.Common.Units;
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface IPemsChartAlignmentPoint
    {
        Length X { get; }
        Length Y { get; }
        double XValue { get; }
        double YValue { get; }
        Color Color { get; }
    }
}
