/*
 * View model contract for one plotted time series. It links back to its observation source, holds
 * buffer duration and update interval, and exposes the series, latest value and axis title, with
 * Initialize, Update and Cleanup.
 */
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using System;

namespace ElleVo.QcWidgets.ViewModels
{
    interface ITimeSeriesObservationSourceViewModel : ISeriesBrushProvider
    {
        Models.IQcObservationSource ObservationSource { get; }

        TimeSpan BufferDuration { get; set; }

        SeriesViewModel SeriesViewModel { get; }

        TimeSpan UpdateInterval { get; set; }

        string DisplayName { get; }

        double NumericValue { get; }

        string FormatYAxisTitle();

        void Initialize();

        void Update();

        void Cleanup();
    }
}
