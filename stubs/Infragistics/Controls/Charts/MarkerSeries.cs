// Stand-in for Infragistics: a series that can draw a marker at each point.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Controls.Charts;

public abstract class MarkerSeries : Series
{
    /// <summary>
    /// In this stub MarkerType offers only Unset and None, whereas the Infragistics enumeration
    /// also has marker shapes such as Circle and Square.
    /// </summary>
    public static readonly DependencyProperty MarkerTypeProperty = DependencyProperty.Register(nameof(MarkerType), typeof(MarkerType), typeof(MarkerSeries));
    public static readonly DependencyProperty MarkerBrushProperty = DependencyProperty.Register(nameof(MarkerBrush), typeof(Brush), typeof(MarkerSeries));
    public static readonly DependencyProperty MarkerOutlineProperty = DependencyProperty.Register(nameof(MarkerOutline), typeof(Brush), typeof(MarkerSeries));
    public static readonly DependencyProperty MarkerTemplateProperty = DependencyProperty.Register(nameof(MarkerTemplate), typeof(DataTemplate), typeof(MarkerSeries));
    public static readonly DependencyProperty MarkerStyleProperty = DependencyProperty.Register(nameof(MarkerStyle), typeof(Style), typeof(MarkerSeries));

    public MarkerType MarkerType
    {
        get => (MarkerType)GetValue(MarkerTypeProperty);
        set => SetValue(MarkerTypeProperty, value);
    }

    public Brush MarkerBrush
    {
        get => (Brush)GetValue(MarkerBrushProperty);
        set => SetValue(MarkerBrushProperty, value);
    }

    public Brush MarkerOutline
    {
        get => (Brush)GetValue(MarkerOutlineProperty);
        set => SetValue(MarkerOutlineProperty, value);
    }

    public DataTemplate MarkerTemplate
    {
        get => (DataTemplate)GetValue(MarkerTemplateProperty);
        set => SetValue(MarkerTemplateProperty, value);
    }

    public Style MarkerStyle
    {
        get => (Style)GetValue(MarkerStyleProperty);
        set => SetValue(MarkerStyleProperty, value);
    }
}
