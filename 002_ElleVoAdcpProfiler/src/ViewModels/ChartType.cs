/*
 * Two chart kinds; Polar is zero, so it is the default.
 */
namespace ElleVo.AdcpProfiler.ViewModels
{
    internal enum ChartType
    {
        Polar,
        TimeSeries
    }
}
