/*
 * A named chart item with X and Y lengths, two angles, settable Vintage and IsTarget, and an
 * IsValid check.
 */
using ElleVo.Common.Units;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface IPemsChartData
    {
        string Name { get; }
        Length X { get; }
        Length Y { get; }
        Angle Angle1 { get; }
        Angle Angle2 { get; }
        double Vintage { get; set; }
        bool IsTarget { get; set; }

        bool IsValid();
    }
}
