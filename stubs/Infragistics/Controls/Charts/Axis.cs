// Stand-in for Infragistics: the base of all chart axes (no rendering).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Charts;

public abstract class Axis : Control
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(object), typeof(Axis));
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(object), typeof(Axis));
    public static readonly DependencyProperty LabelSettingsProperty = DependencyProperty.Register(nameof(LabelSettings), typeof(AxisLabelSettings), typeof(Axis));
    public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(Axis));
    public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(Axis), new PropertyMetadata(1.0));
    public static readonly DependencyProperty MajorStrokeProperty = DependencyProperty.Register(nameof(MajorStroke), typeof(Brush), typeof(Axis));
    public static readonly DependencyProperty MajorStrokeThicknessProperty = DependencyProperty.Register(nameof(MajorStrokeThickness), typeof(double), typeof(Axis), new PropertyMetadata(1.0));
    public static readonly DependencyProperty MinorStrokeProperty = DependencyProperty.Register(nameof(MinorStroke), typeof(Brush), typeof(Axis));
    public static readonly DependencyProperty StripProperty = DependencyProperty.Register(nameof(Strip), typeof(Brush), typeof(Axis));
    public static readonly DependencyProperty IsInvertedProperty = DependencyProperty.Register(nameof(IsInverted), typeof(bool), typeof(Axis));
    public static readonly DependencyProperty CrossingAxisProperty = DependencyProperty.Register(nameof(CrossingAxis), typeof(Axis), typeof(Axis));
    public static readonly DependencyProperty CrossingValueProperty = DependencyProperty.Register(nameof(CrossingValue), typeof(object), typeof(Axis));

    public object Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>Label template or format (e.g. "{0:0.0}").</summary>
    public object Label
    {
        get => GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public AxisLabelSettings LabelSettings
    {
        get => (AxisLabelSettings)GetValue(LabelSettingsProperty);
        set => SetValue(LabelSettingsProperty, value);
    }

    public Brush Stroke
    {
        get => (Brush)GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public double StrokeThickness
    {
        get => (double)GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    public Brush MajorStroke
    {
        get => (Brush)GetValue(MajorStrokeProperty);
        set => SetValue(MajorStrokeProperty, value);
    }

    public double MajorStrokeThickness
    {
        get => (double)GetValue(MajorStrokeThicknessProperty);
        set => SetValue(MajorStrokeThicknessProperty, value);
    }

    public Brush MinorStroke
    {
        get => (Brush)GetValue(MinorStrokeProperty);
        set => SetValue(MinorStrokeProperty, value);
    }

    public Brush Strip
    {
        get => (Brush)GetValue(StripProperty);
        set => SetValue(StripProperty, value);
    }

    public bool IsInverted
    {
        get => (bool)GetValue(IsInvertedProperty);
        set => SetValue(IsInvertedProperty, value);
    }

    public Axis CrossingAxis
    {
        get => (Axis)GetValue(CrossingAxisProperty);
        set => SetValue(CrossingAxisProperty, value);
    }

    public object CrossingValue
    {
        get => GetValue(CrossingValueProperty);
        set => SetValue(CrossingValueProperty, value);
    }

    /// <summary>The chart that holds this axis.</summary>
    public XamDataChart SeriesViewer { get; internal set; }

    public event EventHandler<AxisRangeChangedEventArgs> RangeChanged;

    protected void RaiseRangeChanged(AxisRangeChangedEventArgs e) => RangeChanged?.Invoke(this, e);

    /// <summary>Converts an axis value to a position in the viewport.</summary>
    public abstract double GetScaledValue(double unscaledValue, ScalerParams p);

    /// <summary>Converts a position in the viewport back to an axis value.</summary>
    public abstract double GetUnscaledValue(double scaledValue, ScalerParams p);
}
