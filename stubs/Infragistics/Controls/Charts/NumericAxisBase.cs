// Stand-in for Infragistics: a numeric axis; its actual range is the set range, or else the range of the data of the series that use it.
using System;
using System.Windows;

namespace Infragistics.Controls.Charts;

public abstract class NumericAxisBase : Axis
{
    public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register(nameof(MinimumValue), typeof(double), typeof(NumericAxisBase),
        new PropertyMetadata(double.NaN, (o, e) => ((NumericAxisBase)o).OnRangeChanged((double)e.OldValue, (double)e.NewValue, true)));
    public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register(nameof(MaximumValue), typeof(double), typeof(NumericAxisBase),
        new PropertyMetadata(double.NaN, (o, e) => ((NumericAxisBase)o).OnRangeChanged((double)e.OldValue, (double)e.NewValue, false)));
    public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(nameof(Interval), typeof(double), typeof(NumericAxisBase), new PropertyMetadata(double.NaN));
    public static readonly DependencyProperty MinorIntervalProperty = DependencyProperty.Register(nameof(MinorInterval), typeof(double), typeof(NumericAxisBase), new PropertyMetadata(double.NaN));
    public static readonly DependencyProperty IsLogarithmicProperty = DependencyProperty.Register(nameof(IsLogarithmic), typeof(bool), typeof(NumericAxisBase));
    public static readonly DependencyProperty LogarithmBaseProperty = DependencyProperty.Register(nameof(LogarithmBase), typeof(int), typeof(NumericAxisBase), new PropertyMetadata(10));
    public static readonly DependencyProperty ReferenceValueProperty = DependencyProperty.Register(nameof(ReferenceValue), typeof(double), typeof(NumericAxisBase));

    public double MinimumValue
    {
        get => (double)GetValue(MinimumValueProperty);
        set => SetValue(MinimumValueProperty, value);
    }

    public double MaximumValue
    {
        get => (double)GetValue(MaximumValueProperty);
        set => SetValue(MaximumValueProperty, value);
    }

    public double Interval
    {
        get => (double)GetValue(IntervalProperty);
        set => SetValue(IntervalProperty, value);
    }

    public double MinorInterval
    {
        get => (double)GetValue(MinorIntervalProperty);
        set => SetValue(MinorIntervalProperty, value);
    }

    public bool IsLogarithmic
    {
        get => (bool)GetValue(IsLogarithmicProperty);
        set => SetValue(IsLogarithmicProperty, value);
    }

    public int LogarithmBase
    {
        get => (int)GetValue(LogarithmBaseProperty);
        set => SetValue(LogarithmBaseProperty, value);
    }

    public double ReferenceValue
    {
        get => (double)GetValue(ReferenceValueProperty);
        set => SetValue(ReferenceValueProperty, value);
    }

    /// <summary>The set minimum, or else the smallest value the axis' series show (0 without data).</summary>
    public double ActualMinimumValue => double.IsNaN(MinimumValue) ? DataRange().Min : MinimumValue;

    /// <summary>The set maximum, or else the largest value the axis' series show (1 without data).</summary>
    public double ActualMaximumValue => double.IsNaN(MaximumValue) ? DataRange().Max : MaximumValue;

    /// <summary>The smallest value inside the chart's current window.</summary>
    public double ActualVisibleMinimumValue => Math.Min(ValueAtUnit(WindowStart(true)), ValueAtUnit(WindowStart(false)));

    /// <summary>The largest value inside the chart's current window.</summary>
    public double ActualVisibleMaximumValue => Math.Max(ValueAtUnit(WindowStart(true)), ValueAtUnit(WindowStart(false)));

    /// <summary>True for an axis that runs along the chart's height.</summary>
    protected abstract bool IsVertical { get; }

    private Rect Window => SeriesViewer?.WindowRect ?? new Rect(0, 0, 1, 1);

    private double WindowStart(bool start)
    {
        var w = Window;
        return IsVertical ? (start ? 1 - w.Bottom : 1 - w.Top) : (start ? w.Left : w.Right);
    }

    /// <summary>The axis value at a unit position (0 at the start of the axis, 1 at its end).</summary>
    protected double ValueAtUnit(double unit)
    {
        var min = ActualMinimumValue;
        var max = ActualMaximumValue;
        if (IsLogarithmic && min > 0 && max > 0)
        {
            return Math.Exp(Math.Log(min) + unit * (Math.Log(max) - Math.Log(min)));
        }
        return min + unit * (max - min);
    }

    /// <summary>The unit position (0 at the start of the axis, 1 at its end) of an axis value.</summary>
    protected double UnitOfValue(double value)
    {
        var min = ActualMinimumValue;
        var max = ActualMaximumValue;
        if (IsLogarithmic && min > 0 && max > 0 && value > 0)
        {
            return (Math.Log(value) - Math.Log(min)) / (Math.Log(max) - Math.Log(min));
        }
        return max == min ? 0.5 : (value - min) / (max - min);
    }

    public override double GetScaledValue(double unscaledValue, ScalerParams p)
    {
        var unit = UnitOfValue(unscaledValue);
        if (IsInverted || p.IsInverted) unit = 1 - unit;
        if (IsVertical)
        {
            return p.ViewportRect.Top + p.ViewportRect.Height * ((1 - unit) - p.WindowRect.Top) / p.WindowRect.Height;
        }
        return p.ViewportRect.Left + p.ViewportRect.Width * (unit - p.WindowRect.Left) / p.WindowRect.Width;
    }

    /// <summary>Position in the chart's plot area of an axis value, under the chart's current window.</summary>
    public double ScaleValue(double unscaledValue) => GetScaledValue(unscaledValue, ChartScalerParams());

    /// <summary>Axis value at a position in the chart's plot area, under the chart's current window.</summary>
    public double UnscaleValue(double scaledValue) => GetUnscaledValue(scaledValue, ChartScalerParams());

    private ScalerParams ChartScalerParams() =>
        new ScalerParams(Window, SeriesViewer?.ViewportRect ?? new Rect(0, 0, ActualWidth, ActualHeight), false);

    public override double GetUnscaledValue(double scaledValue, ScalerParams p)
    {
        double unit;
        if (IsVertical)
        {
            unit = 1 - (p.WindowRect.Top + (scaledValue - p.ViewportRect.Top) / p.ViewportRect.Height * p.WindowRect.Height);
        }
        else
        {
            unit = p.WindowRect.Left + (scaledValue - p.ViewportRect.Left) / p.ViewportRect.Width * p.WindowRect.Width;
        }
        if (IsInverted || p.IsInverted) unit = 1 - unit;
        return ValueAtUnit(unit);
    }


    private void OnRangeChanged(double oldValue, double newValue, bool minimum)
    {
        var oldMin = minimum ? oldValue : MinimumValue;
        var oldMax = minimum ? MaximumValue : oldValue;
        RaiseRangeChanged(new AxisRangeChangedEventArgs(oldMin, MinimumValue, oldMax, MaximumValue));
    }

    private (double Min, double Max) DataRange()
    {
        double min = double.PositiveInfinity, max = double.NegativeInfinity;
        if (SeriesViewer != null)
        {
            foreach (var series in SeriesViewer.Series)
            {
                foreach (var v in series.ValuesOnAxis(this))
                {
                    if (double.IsNaN(v) || double.IsInfinity(v)) continue;
                    if (v < min) min = v;
                    if (v > max) max = v;
                }
            }
        }
        if (double.IsInfinity(min)) return (0, 1);
        return (min, max);
    }
}
