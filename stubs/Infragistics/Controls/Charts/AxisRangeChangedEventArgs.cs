// Stand-in for Infragistics: the old and new range of a numeric axis.
using System;

namespace Infragistics.Controls.Charts;

public class AxisRangeChangedEventArgs : EventArgs
{
    public AxisRangeChangedEventArgs(double oldMinimumValue, double minimumValue, double oldMaximumValue, double maximumValue)
    {
        OldMinimumValue = oldMinimumValue;
        MinimumValue = minimumValue;
        OldMaximumValue = oldMaximumValue;
        MaximumValue = maximumValue;
    }

    public double OldMinimumValue { get; }

    public double MinimumValue { get; }

    public double OldMaximumValue { get; }

    public double MaximumValue { get; }
}
