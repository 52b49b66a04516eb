// Stand-in for Infragistics: a line across the chart at one value of an axis.
using System.Collections.Generic;
using System.Windows;

namespace Infragistics.Controls.Charts;

/// <summary>
/// No line is drawn, unlike Infragistics; here Value only feeds the automatic range of Axis.
/// </summary>
public class ValueOverlay : Series
{
    public static readonly DependencyProperty AxisProperty = DependencyProperty.Register(nameof(Axis), typeof(Axis), typeof(ValueOverlay));
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(ValueOverlay));

    public Axis Axis
    {
        get => (Axis)GetValue(AxisProperty);
        set => SetValue(AxisProperty, value);
    }

    public double Value
    {
        get => (double)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    internal override IEnumerable<double> ValuesOnAxis(Axis axis)
    {
        if (axis == Axis) return new[] { Value };
        return base.ValuesOnAxis(axis);
    }
}
