// Stand-in for Infragistics: an axis of categories (one slot per data item).
using System.Collections;
using System.Windows;

namespace Infragistics.Controls.Charts;

public abstract class CategoryAxisBase : Axis
{
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(CategoryAxisBase));
    public static readonly DependencyProperty GapProperty = DependencyProperty.Register(nameof(Gap), typeof(double), typeof(CategoryAxisBase), new PropertyMetadata(0.2));
    public static readonly DependencyProperty OverlapProperty = DependencyProperty.Register(nameof(Overlap), typeof(double), typeof(CategoryAxisBase));
    public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(nameof(Interval), typeof(double), typeof(CategoryAxisBase), new PropertyMetadata(double.NaN));

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public double Gap
    {
        get => (double)GetValue(GapProperty);
        set => SetValue(GapProperty, value);
    }

    public double Overlap
    {
        get => (double)GetValue(OverlapProperty);
        set => SetValue(OverlapProperty, value);
    }

    public double Interval
    {
        get => (double)GetValue(IntervalProperty);
        set => SetValue(IntervalProperty, value);
    }

    /// <summary>Number of items in ItemsSource.</summary>
    protected int ItemCount
    {
        get
        {
            var n = 0;
            if (ItemsSource != null) foreach (var _ in ItemsSource) n++;
            return n;
        }
    }

    /// <summary>Scales a category index to the centre of its slot.</summary>
    public override double GetScaledValue(double unscaledValue, ScalerParams p)
    {
        var n = System.Math.Max(ItemCount, 1);
        var unit = (unscaledValue + 0.5) / n;
        if (IsInverted || p.IsInverted) unit = 1 - unit;
        return p.ViewportRect.Left + p.ViewportRect.Width * (unit - p.WindowRect.Left) / p.WindowRect.Width;
    }

    /// <summary>The (fractional) category index at a viewport position.</summary>
    public override double GetUnscaledValue(double scaledValue, ScalerParams p)
    {
        var n = System.Math.Max(ItemCount, 1);
        var unit = p.WindowRect.Left + (scaledValue - p.ViewportRect.Left) / p.ViewportRect.Width * p.WindowRect.Width;
        if (IsInverted || p.IsInverted) unit = 1 - unit;
        return unit * n - 0.5;
    }
}
