// Stand-in for Infragistics: the base of all chart series (no rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Charts;

/// <summary>
/// Brush, Outline, Thickness, Resolution and DashArray are only stored here; Infragistics draws the
/// series with them.
/// </summary>
public abstract class Series : Control
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(object), typeof(Series));
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(Series));
    public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(nameof(Brush), typeof(Brush), typeof(Series));
    public static readonly DependencyProperty OutlineProperty = DependencyProperty.Register(nameof(Outline), typeof(Brush), typeof(Series));
    public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(nameof(Thickness), typeof(double), typeof(Series), new PropertyMetadata(1.5));
    /// <summary>
    /// Setting Legend adds no entry to it in this stub, unlike Infragistics.
    /// </summary>
    public static readonly DependencyProperty LegendProperty = DependencyProperty.Register(nameof(Legend), typeof(LegendBase), typeof(Series));
    public static readonly DependencyProperty LegendItemVisibilityProperty = DependencyProperty.Register(nameof(LegendItemVisibility), typeof(Visibility), typeof(Series));
    public static readonly DependencyProperty LegendItemTemplateProperty = DependencyProperty.Register(nameof(LegendItemTemplate), typeof(DataTemplate), typeof(Series));
    public static readonly DependencyProperty ResolutionProperty = DependencyProperty.Register(nameof(Resolution), typeof(double), typeof(Series), new PropertyMetadata(1.0));
    public static readonly DependencyProperty DashArrayProperty = DependencyProperty.Register(nameof(DashArray), typeof(DoubleCollection), typeof(Series));

    public object Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public Brush Brush
    {
        get => (Brush)GetValue(BrushProperty);
        set => SetValue(BrushProperty, value);
    }

    public Brush Outline
    {
        get => (Brush)GetValue(OutlineProperty);
        set => SetValue(OutlineProperty, value);
    }

    public double Thickness
    {
        get => (double)GetValue(ThicknessProperty);
        set => SetValue(ThicknessProperty, value);
    }

    public LegendBase Legend
    {
        get => (LegendBase)GetValue(LegendProperty);
        set => SetValue(LegendProperty, value);
    }

    public Visibility LegendItemVisibility
    {
        get => (Visibility)GetValue(LegendItemVisibilityProperty);
        set => SetValue(LegendItemVisibilityProperty, value);
    }

    public DataTemplate LegendItemTemplate
    {
        get => (DataTemplate)GetValue(LegendItemTemplateProperty);
        set => SetValue(LegendItemTemplateProperty, value);
    }

    public double Resolution
    {
        get => (double)GetValue(ResolutionProperty);
        set => SetValue(ResolutionProperty, value);
    }

    public DoubleCollection DashArray
    {
        get => (DoubleCollection)GetValue(DashArrayProperty);
        set => SetValue(DashArrayProperty, value);
    }

    /// <summary>The chart that holds this series.</summary>
    public XamDataChart SeriesViewer { get; internal set; }

    /// <summary>The values this series places on the given axis (empty if it does not use it).</summary>
    internal virtual IEnumerable<double> ValuesOnAxis(Axis axis)
    {
        yield break;
    }

    /// <summary>Reads the numbers at a member path (property name, dots for nested ones) of each item.</summary>
    internal static IEnumerable<double> ReadMember(IEnumerable items, string memberPath)
    {
        if (items == null || string.IsNullOrEmpty(memberPath)) yield break;
        foreach (var item in items)
        {
            object value = item;
            foreach (var part in memberPath.Split('.'))
            {
                if (value == null) break;
                value = value.GetType().GetProperty(part)?.GetValue(value, null);
            }
            if (value == null) continue;
            double d;
            try
            {
                d = value is DateTime t ? t.Ticks : Convert.ToDouble(value);
            }
            catch (Exception)
            {
                continue;
            }
            yield return d;
        }
    }
}
