using System;

namespace ElleVo.LeastSquares.ViewModels
{
    /// <summary>
    /// Which observations feed the chart. The observation types are single flags, so AllObs
    /// matches each of them with HasFlag; CalculationStatistics shares no flag with them.
    /// </summary>
    [Flags]
    public enum TimeSeriesDataInput
    {
        None = 0,
        Bearings = 1,
        Ranges = 2,
        Coordinates = 4,
        AllObs = Bearings | Ranges | Coordinates,
        CalculationStatistics = 8
    }
}
