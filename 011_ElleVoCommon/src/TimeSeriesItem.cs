using System;

namespace ElleVo.Common;

/// <summary>
/// One point of a time series chart: a value at a time. Charts bind to TimeStamp (or its Ticks),
/// Value and Label by name.
/// </summary>
public class TimeSeriesItem
{
    public DateTime TimeStamp { get; set; }

    public double Value { get; set; }

    /// <summary>
    /// Optional text shown with the point.
    /// </summary>
    public string Label { get; set; }
}
