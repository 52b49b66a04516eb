// Stand-in for Infragistics: the angle axis of a polar chart.
using System.Windows;

namespace Infragistics.Controls.Charts;

public class NumericAngleAxis : NumericAxisBase
{
    public static readonly DependencyProperty StartAngleOffsetProperty = DependencyProperty.Register(nameof(StartAngleOffset), typeof(double), typeof(NumericAngleAxis));

    /// <summary>Degrees by which the axis' start is turned.</summary>
    public double StartAngleOffset
    {
        get => (double)GetValue(StartAngleOffsetProperty);
        set => SetValue(StartAngleOffsetProperty, value);
    }

    protected override bool IsVertical => false;
}
