// Stand-in for Infragistics: the radius axis of a polar chart.
using System.Windows;

namespace Infragistics.Controls.Charts;

/// <summary>
/// Values are scaled across the viewport width, and both extent scales are ignored; in Infragistics
/// those scales bound the radius.
/// </summary>
public class NumericRadiusAxis : NumericAxisBase
{
    public static readonly DependencyProperty RadiusExtentScaleProperty = DependencyProperty.Register(nameof(RadiusExtentScale), typeof(double), typeof(NumericRadiusAxis), new PropertyMetadata(0.75));
    public static readonly DependencyProperty InnerRadiusExtentScaleProperty = DependencyProperty.Register(nameof(InnerRadiusExtentScale), typeof(double), typeof(NumericRadiusAxis));

    public double RadiusExtentScale
    {
        get => (double)GetValue(RadiusExtentScaleProperty);
        set => SetValue(RadiusExtentScaleProperty, value);
    }

    public double InnerRadiusExtentScale
    {
        get => (double)GetValue(InnerRadiusExtentScaleProperty);
        set => SetValue(InnerRadiusExtentScaleProperty, value);
    }

    protected override bool IsVertical => false;
}
