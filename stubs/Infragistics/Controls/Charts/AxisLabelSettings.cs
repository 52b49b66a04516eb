// Stand-in for Infragistics: how an axis draws its labels.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Controls.Charts;

public class AxisLabelSettings : DependencyObject
{
    public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(nameof(Foreground), typeof(Brush), typeof(AxisLabelSettings));
    public static readonly DependencyProperty ExtentProperty = DependencyProperty.Register(nameof(Extent), typeof(double), typeof(AxisLabelSettings), new PropertyMetadata(double.NaN));
    public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(nameof(Angle), typeof(double), typeof(AxisLabelSettings));
    public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(nameof(Location), typeof(AxisLabelsLocation), typeof(AxisLabelSettings));
    public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(nameof(Visibility), typeof(Visibility), typeof(AxisLabelSettings));
    public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(nameof(FontSize), typeof(double), typeof(AxisLabelSettings), new PropertyMetadata(12.0));
    public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register(nameof(HorizontalAlignment), typeof(HorizontalAlignment), typeof(AxisLabelSettings), new PropertyMetadata(HorizontalAlignment.Stretch));
    public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register(nameof(VerticalAlignment), typeof(VerticalAlignment), typeof(AxisLabelSettings), new PropertyMetadata(VerticalAlignment.Stretch));

    public Brush Foreground
    {
        get => (Brush)GetValue(ForegroundProperty);
        set => SetValue(ForegroundProperty, value);
    }

    public double Extent
    {
        get => (double)GetValue(ExtentProperty);
        set => SetValue(ExtentProperty, value);
    }

    public double Angle
    {
        get => (double)GetValue(AngleProperty);
        set => SetValue(AngleProperty, value);
    }

    public AxisLabelsLocation Location
    {
        get => (AxisLabelsLocation)GetValue(LocationProperty);
        set => SetValue(LocationProperty, value);
    }

    public Visibility Visibility
    {
        get => (Visibility)GetValue(VisibilityProperty);
        set => SetValue(VisibilityProperty, value);
    }

    public double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    public HorizontalAlignment HorizontalAlignment
    {
        get => (HorizontalAlignment)GetValue(HorizontalAlignmentProperty);
        set => SetValue(HorizontalAlignmentProperty, value);
    }

    public VerticalAlignment VerticalAlignment
    {
        get => (VerticalAlignment)GetValue(VerticalAlignmentProperty);
        set => SetValue(VerticalAlignmentProperty, value);
    }
}

/// <summary>
/// This stub holds only OutsideTop, whereas the Infragistics enumeration also has other locations
/// such as OutsideBottom, OutsideLeft and OutsideRight.
/// </summary>
public enum AxisLabelsLocation
{
    OutsideTop,
}
