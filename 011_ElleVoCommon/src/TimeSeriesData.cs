using System.Collections.Generic;

namespace ElleVo.Common;

/// <summary>
/// A named series of points with its average and standard deviation. The band limits are derived
/// from those two: one standard deviation either side of the average, and 1.96 standard
/// deviations (95% of a normal distribution) either side.
/// </summary>
public class TimeSeriesData
{
    /// <summary>
    /// Multiplier of the standard deviation that bounds 95% of normally distributed values.
    /// </summary>
    public const double NinetyFivePercentFactor = 1.96;

    public string SeriesName { get; set; }

    public IList<TimeSeriesItem> SeriesData { get; set; }

    public double Average { get; set; }

    public double StdDev { get; set; }

    public double StdDevHigh => Average + StdDev;

    public double StdDevLow => Average - StdDev;

    public double NinetyFiveHigh => Average + NinetyFivePercentFactor * StdDev;

    public double NinetyFiveLow => Average - NinetyFivePercentFactor * StdDev;
}
