// Stand-in for Infragistics: a series of X/Y points read from XMemberPath and YMemberPath.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Controls.Charts;

/// <summary>
/// TrendLineType, TrendLineBrush, TrendLineThickness and MaximumMarkers are only stored here, so no
/// trend line is fitted and the marker count is not capped, unlike Infragistics.
/// </summary>
public abstract class ScatterBase : MarkerSeries
{
    public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(nameof(XAxis), typeof(NumericXAxis), typeof(ScatterBase));
    public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(nameof(YAxis), typeof(NumericYAxis), typeof(ScatterBase));
    public static readonly DependencyProperty XMemberPathProperty = DependencyProperty.Register(nameof(XMemberPath), typeof(string), typeof(ScatterBase));
    public static readonly DependencyProperty YMemberPathProperty = DependencyProperty.Register(nameof(YMemberPath), typeof(string), typeof(ScatterBase));
    public static readonly DependencyProperty TrendLineTypeProperty = DependencyProperty.Register(nameof(TrendLineType), typeof(TrendLineType), typeof(ScatterBase));
    public static readonly DependencyProperty TrendLineBrushProperty = DependencyProperty.Register(nameof(TrendLineBrush), typeof(Brush), typeof(ScatterBase));
    public static readonly DependencyProperty TrendLineThicknessProperty = DependencyProperty.Register(nameof(TrendLineThickness), typeof(double), typeof(ScatterBase), new PropertyMetadata(1.5));
    public static readonly DependencyProperty MaximumMarkersProperty = DependencyProperty.Register(nameof(MaximumMarkers), typeof(int), typeof(ScatterBase), new PropertyMetadata(400));

    public NumericXAxis XAxis
    {
        get => (NumericXAxis)GetValue(XAxisProperty);
        set => SetValue(XAxisProperty, value);
    }

    public NumericYAxis YAxis
    {
        get => (NumericYAxis)GetValue(YAxisProperty);
        set => SetValue(YAxisProperty, value);
    }

    public string XMemberPath
    {
        get => (string)GetValue(XMemberPathProperty);
        set => SetValue(XMemberPathProperty, value);
    }

    public string YMemberPath
    {
        get => (string)GetValue(YMemberPathProperty);
        set => SetValue(YMemberPathProperty, value);
    }

    public TrendLineType TrendLineType
    {
        get => (TrendLineType)GetValue(TrendLineTypeProperty);
        set => SetValue(TrendLineTypeProperty, value);
    }

    public Brush TrendLineBrush
    {
        get => (Brush)GetValue(TrendLineBrushProperty);
        set => SetValue(TrendLineBrushProperty, value);
    }

    public double TrendLineThickness
    {
        get => (double)GetValue(TrendLineThicknessProperty);
        set => SetValue(TrendLineThicknessProperty, value);
    }

    public int MaximumMarkers
    {
        get => (int)GetValue(MaximumMarkersProperty);
        set => SetValue(MaximumMarkersProperty, value);
    }

    internal override IEnumerable<double> ValuesOnAxis(Axis axis)
    {
        if (axis == XAxis) return ReadMember(ItemsSource, XMemberPath);
        if (axis == YAxis) return ReadMember(ItemsSource, YMemberPath);
        return base.ValuesOnAxis(axis);
    }
}
