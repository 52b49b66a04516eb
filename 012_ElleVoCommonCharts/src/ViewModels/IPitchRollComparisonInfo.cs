/*
 * Pitch and roll angles, with a range, a bearing and a priority index as plain values.
 */
using ElleVo.Common.Units;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface IPitchRollComparisonInfo
    {
        Angle Pitch { get; }
        Angle Roll { get; }

        double RangeValue { get; }
        double BearingValue { get; }
        int PriorityIndex{ get; }
    }
}
