/*
 * Settable display and selection start and end times, plus a read-only TimeLineChartSeries.
 */
using System;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface ITimeLineChartModel
    {
        DateTime DisplayStart { get; set; }
        DateTime DisplayEnd { get; set; }
        DateTime SelectedStart { get; set; }
        DateTime SelectedEnd { get; set; }

        SeriesViewModel TimeLineChartSeries { get; }
    }
}
