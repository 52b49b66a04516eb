// Stand-in for Infragistics: the arguments of a chart's mouse events for the series item under the pointer (the plain chart raises none).
using System;

namespace Infragistics.Controls.Charts;

public class DataChartMouseButtonEventArgs : EventArgs
{
    public Series Series { get; }

    /// <summary>The data item under the pointer.</summary>
    public object Item { get; }
}

