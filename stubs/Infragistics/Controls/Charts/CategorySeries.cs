// Stand-in for Infragistics: series of values along a category axis.
using System.Collections.Generic;
using System.Windows;

namespace Infragistics.Controls.Charts;

public abstract class CategorySeries : MarkerSeries
{
}

public abstract class AnchoredCategorySeries : CategorySeries
{
    public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register(nameof(ValueMemberPath), typeof(string), typeof(AnchoredCategorySeries));
    public static readonly DependencyProperty TrendLineTypeProperty = DependencyProperty.Register(nameof(TrendLineType), typeof(TrendLineType), typeof(AnchoredCategorySeries));

    public string ValueMemberPath
    {
        get => (string)GetValue(ValueMemberPathProperty);
        set => SetValue(ValueMemberPathProperty, value);
    }

    public TrendLineType TrendLineType
    {
        get => (TrendLineType)GetValue(TrendLineTypeProperty);
        set => SetValue(TrendLineTypeProperty, value);
    }
}

public abstract class HorizontalAnchoredCategorySeries : AnchoredCategorySeries
{
    public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(nameof(XAxis), typeof(CategoryAxisBase), typeof(HorizontalAnchoredCategorySeries));
    public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(nameof(YAxis), typeof(NumericYAxis), typeof(HorizontalAnchoredCategorySeries));

    public CategoryAxisBase XAxis
    {
        get => (CategoryAxisBase)GetValue(XAxisProperty);
        set => SetValue(XAxisProperty, value);
    }

    public NumericYAxis YAxis
    {
        get => (NumericYAxis)GetValue(YAxisProperty);
        set => SetValue(YAxisProperty, value);
    }

    internal override IEnumerable<double> ValuesOnAxis(Axis axis)
    {
        if (axis == YAxis) return ReadMember(ItemsSource, ValueMemberPath);
        return base.ValuesOnAxis(axis);
    }
}

public class LineSeries : HorizontalAnchoredCategorySeries
{
}

public class ColumnSeries : HorizontalAnchoredCategorySeries
{
    public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register(nameof(RadiusX), typeof(double), typeof(ColumnSeries));
    public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register(nameof(RadiusY), typeof(double), typeof(ColumnSeries));

    public double RadiusX
    {
        get => (double)GetValue(RadiusXProperty);
        set => SetValue(RadiusXProperty, value);
    }

    public double RadiusY
    {
        get => (double)GetValue(RadiusYProperty);
        set => SetValue(RadiusYProperty, value);
    }
}
