// Stand-in for Infragistics: mouse events raised by a chart for the series item under the pointer.
using System;
using System.Windows;
using System.Windows.Input;

namespace Infragistics.Controls.Charts;

public class DataChartMouseButtonEventArgs : EventArgs
{
    private readonly MouseButtonEventArgs args;

    public DataChartMouseButtonEventArgs(XamDataChart chart, Series series, object item, MouseButtonEventArgs args)
    {
        Chart = chart;
        Series = series;
        Item = item;
        this.args = args;
    }

    public XamDataChart Chart { get; }

    public Series Series { get; }

    /// <summary>The data item under the pointer.</summary>
    public object Item { get; }

    public bool Handled
    {
        get => args?.Handled ?? false;
        set { if (args != null) args.Handled = value; }
    }

    public object OriginalSource => args?.OriginalSource;

    public Point GetPosition(IInputElement relativeTo) => args?.GetPosition(relativeTo) ?? new Point();
}

public class ChartMouseEventArgs : EventArgs
{
    private readonly MouseEventArgs args;

    public ChartMouseEventArgs(XamDataChart chart, Series series, object item, MouseEventArgs args)
    {
        Chart = chart;
        Series = series;
        Item = item;
        this.args = args;
    }

    public XamDataChart Chart { get; }

    public Series Series { get; }

    public object Item { get; }

    public object OriginalSource => args?.OriginalSource;

    public Point GetPosition(IInputElement relativeTo) => args?.GetPosition(relativeTo) ?? new Point();
}
