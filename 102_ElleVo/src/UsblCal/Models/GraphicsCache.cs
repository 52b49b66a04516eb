/*
 * Builds and holds the WPF chart views that show a USBL calibration's results before and after
 * adjustment: histograms, time series and scatter plots of slant-range residuals, beacon
 * positions, per-axis observation residuals and hydrophone positions. Each Setup method first
 * checks that at least one epoch is in use and takes an array of the epochs. It then computes a
 * view model on a thread-pool task with Task.Run. Finally it creates the view on the UI thread
 * through the application dispatcher and stores it in a public property. Histograms take only
 * epochs in use, while time series and scatter plots take every epoch and hand each one's IsUsed
 * flag to the chart. SetupBeforeViews and SetupAfterViews run the matching Setup methods one after
 * another, each awaited before the next starts.
 */
using ElleVo.Common.Charts;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Charts.Views;
using ElleVo.Common.Extensions;
using static ElleVo.Common.MathUtils;
using ElleVo.Common.Units;
using ElleVo.LeastSquares;
using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;
using ElleVo.UsblCal.LocalizedResources;
using System.Linq;
using System.Security.RightsManagement;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Documents;
using System.Windows.Media;


namespace ElleVo.UsblCal.Models
{
    /// <summary>
    /// Holds one view per chart. Each property stays null until its Setup method runs with at least
    /// one epoch in use. A later call that returns early leaves the view it already holds in place,
    /// so a property may still show an earlier calibration state.
    /// </summary>
    public class GraphicsCache
    {
        /// <summary>
        /// Bucket count passed to every Histogram built in this class. It is a mutable static, so
        /// changing it affects all instances, but only for histograms built after the change; views
        /// already built keep the count they were made with.
        /// </summary>
        public static int NumBuckets = 12;

        #region SlantRange Graphics

        /// <summary>
        /// The before views chart BeforeSlantRangeResidual; the after views chart RangeResidual,
        /// with their time-series bands sized from the calibration's stored RMS values.
        /// </summary>
        public HistogramView BeforeSlantRangeHistogramView { get; set; }
        public DataEditingTimeSeriesView BeforeSlantRangeTimeSeriesView { get; set; }
        public HistogramView AfterSlantRangeHistogramView { get; set; }
        public DataEditingTimeSeriesView AfterSlantRangeTimeSeriesView { get; set; }

        /// <summary>
        /// Builds a histogram of BeforeSlantRangeResidual for epochs in use. The Any check
        /// guarantees the Histogram receives at least one value. When no epoch is in use, the
        /// method returns before touching BeforeSlantRangeHistogramView.
        /// </summary>
        public async Task SetupBeforeSlantRangeHistorgramView(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if(!cal.Epochs.Any(s => s.IsUsed)) return;

            // Filtering and ToArray run on the calling thread, so the worker task reads a fixed
            // array of epoch references. The Select handed to Histogram is lazy and is enumerated
            // over this array inside the worker.
            var activeEpochs = cal.Epochs.Where(s => s.IsUsed).ToArray();

            // Building the view model runs on a thread-pool thread; only creating the view is sent
            // back to the UI thread.
            await Task.Run(() =>
            {
                var vm = new Histogram(
                    activeEpochs.Select(s => s.BeforeSlantRangeResidual.DistanceValue),
                    NumBuckets);
                // WPF controls belong to the thread that creates them, so the view is built
                // through the dispatcher. Invoke blocks the worker until the UI thread has run
                // this lambda, so the awaited task completes only after the property has been
                // assigned.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BeforeSlantRangeHistogramView = new HistogramView();
                    BeforeSlantRangeHistogramView.DataContext = vm;
                });
            });
        }
        /// <summary>
        /// Time series of BeforeSlantRangeResidual for every epoch, not only those in use. Each
        /// point carries its epoch and a predicate reading IsUsed. The bands are centred on zero
        /// and sized from cal.BeforeSlantRangeRms rather than from the plotted values.
        /// </summary>
        public async Task SetupBeforeSlantRangeTimeSeriesView(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            // No IsUsed filter here, unlike the histogram; unused epochs are plotted too and carry
            // their flag through the predicate below.
            var activeEpochs = cal.Epochs.ToArray();

            await Task.Run(() =>
            {
                // Each observation receives a value selector, the epoch that selector applies to,
                // the IsUsed predicate, the epoch's timestamp, and the colour and name of the
                // epoch's station.
                var zData = new List<EditableChartObservation>();
                zData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.BeforeSlantRangeResidual.DistanceValue, s, t => t.IsUsed, s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));

                // Residuals are plotted around zero, so the hidden additional value and the
                // average line both sit at 0.
                var zAdditional = 0.0;
                // Example: an RMS of 0.20 puts the standard-deviation lines at +0.20 and −0.20,
                // and the 95% lines at +0.392 and −0.392 (0.20 × 1.960).
                var zStdDev = cal.BeforeSlantRangeRms.DistanceValue;
                // 1.960 is the two-sided 95% quantile of the normal distribution. The outer lines
                // therefore mark where about 95% of normally distributed residuals with this
                // spread would fall.
                var vm =
                new DataEditingTimeSeriesViewModel(zData, null, 
                    $"{Strings.SlantRangeResidualLabel} ({Length.DistanceUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = false,

                        AdditionalValue = zAdditional,
                        Average = zAdditional,

                        StdDev = zStdDev,
                        StdDevHigh = zStdDev,
                        StdDevLow = -zStdDev,

                        NinetyFiveHigh = zStdDev * 1.960,
                        NinetyFiveLow = -zStdDev * 1.960
                    
                    };


                // A frozen brush can be used from any thread. That lets a brush obtained on this
                // worker be read by a view created on the UI thread. In this class only this chart
                // sets ChartForeground.
                vm.ChartForeground = Brushes.Black.GetAsFrozen() as SolidColorBrush;
                // Zoom controls are hidden on every time series and scatter plot built in this
                // class; the histogram views never set them.
                vm.HorizontalZoomVisible = false;
                vm.VerticalZoomVisible = false;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    BeforeSlantRangeTimeSeriesView = new DataEditingTimeSeriesView();
                    BeforeSlantRangeTimeSeriesView.DataContext = vm;
                });
            });
        }
        /// <summary>
        /// Same steps as the before histogram, but fed RangeResidual from the epochs in use and
        /// stored in AfterSlantRangeHistogramView.
        /// </summary>
        public async Task SetupAfterSlantRangeHistorgramView(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            var activeEpochs = cal.Epochs.Where(s => s.IsUsed).ToArray();

            await Task.Run(() =>
            {
                var vm = new Histogram(
                    activeEpochs.Select(s => s.RangeResidual.DistanceValue),
                    NumBuckets);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AfterSlantRangeHistogramView = new HistogramView();
                    AfterSlantRangeHistogramView.DataContext = vm;
                });
            });
        }
        /// <summary>
        /// Mirrors the before slant-range time series using RangeResidual and cal.SlantRangeRms. It
        /// plots every epoch and leaves ChartForeground at whatever the view model starts with.
        /// </summary>
        public async Task SetupAfterSlantRangeTimeSeriesView(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            // Every epoch is taken here; the IsUsed predicate on each observation carries the flag
            // to the chart.
            var activeEpochs = cal.Epochs.ToArray();
            await Task.Run(() =>
            {
                var zData = new List<EditableChartObservation>();
                zData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.RangeResidual.DistanceValue, s, t => t.IsUsed, s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));

                var zAdditional = 0.0;
                // The band half-width comes from the stored RMS, not from the plotted residuals.
                // Example: an RMS of 0.05 gives lines at ±0.05 and 95% lines at ±0.098.
                var zStdDev = cal.SlantRangeRms.DistanceValue;
                var vm =
                    new DataEditingTimeSeriesViewModel(zData, null, 
                        $"{Strings.SlantRangeResidualLabel} ({Length.DistanceUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = false,

                        AdditionalValue = zAdditional,
                        Average = zAdditional,

                        StdDev = zStdDev,
                        StdDevHigh = zStdDev,
                        StdDevLow = -zStdDev,

                        NinetyFiveHigh = zStdDev * 1.960,
                        NinetyFiveLow = -zStdDev * 1.960

                    };
                // Zoom is hidden here as on the other time series.
                vm.VerticalZoomVisible = false;
                vm.HorizontalZoomVisible = false;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    AfterSlantRangeTimeSeriesView = new DataEditingTimeSeriesView();
                    AfterSlantRangeTimeSeriesView.DataContext = vm;
                });
            });
        }

        #endregion


        /// <summary>
        /// Builds easting, northing and elevation histograms of BeforeBeaconGeo2D and
        /// BeforeBeaconElevation for epochs in use. Each 2D position is converted with
        /// ToProjected2D inside the selector before the component is read.
        /// </summary>
        public async Task SetupBeforeBeaconHistogramViews(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            var activeEpochs = cal.Epochs.Where(s => s.IsUsed).ToArray();

            await Task.Run(() =>
            {
                // Easting and northing each run their own ToProjected2D per epoch, so each
                // geographic position is projected once for each of the two histograms.
                var vmEast =
                    new Histogram(
                        activeEpochs.Select(s => s.BeforeBeaconGeo2D.ToProjected2D().Easting.Projected2DValue),
                        NumBuckets);
                var vmNorth =
                    new Histogram(
                        activeEpochs.Select(s => s.BeforeBeaconGeo2D.ToProjected2D().Northing.Projected2DValue),
                        NumBuckets);
                var vmElev =
                    new Histogram(activeEpochs.Select(s => s.BeforeBeaconElevation.Projected2DValue), NumBuckets);
                // All three views are created in one dispatcher call, so the three properties are
                // assigned together on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BeforeBeaconEastingHistogramView = new HistogramView
                        {DataContext = vmEast};
                    BeforeBeaconNorthingHistogramView = new HistogramView
                        {DataContext = vmNorth};
                    BeforeBeaconElevationHistogramView = new HistogramView
                        {DataContext = vmElev};
                });
            });
        }
        /// <summary>
        /// Three time series (easting, northing, elevation) of before beacon positions across every
        /// epoch. Each chart's average line is the mean over epochs in use. The additional value is
        /// the selected beacon's configured starting position, and the standard-deviation and 95%
        /// lines are placed around that mean.
        /// </summary>
        public async Task SetupBeforeBeaconTimeSeriesViews(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;
            // No IsUsed filter: every epoch is plotted, and its usage flag travels with it through
            // the predicate.
            var activeEpochs = cal.Epochs.ToArray();

            await Task.Run(() =>
            {
                // Each point projects the epoch's BeforeBeaconGeo2D and reads the easting through
                // the selector, with the epoch passed alongside it.
                var xData = new List<EditableChartObservation>();
                xData.AddRange(
                activeEpochs.Select(s =>
                    new EditableChartObservation<UsblEpoch>(
                        (d) => d.BeforeBeaconGeo2D.ToProjected2D().Easting.Projected2DValue, s, t => t.IsUsed, s.TimeStamp,
                        s.Station.Color,
                        s.Station.Name)));

                // Reference line: the configured starting beacon easting from the selected beacon,
                // shown because ShowAdditionalValue is true for beacon charts.
                var xAdditional = cal.SelectedBeacon.Config.StartingBeaconGeo2D.ToProjected2D().Easting.Projected2DValue;
                // Average throws on an empty sequence. The early return guarantees at least one
                // epoch in use, so this always has a value to average.
                var xAvg = activeEpochs.Where(s => s.IsUsed).Select(s => s.BeforeBeaconGeo2D.ToProjected2D().Easting.Projected2DValue).Average();
                // The spread reads Value from every observation in xData, which holds all epochs,
                // while the average above covers only epochs in use, so the two figures can be
                // taken over different sets.
                var xStdDev = xData.Select(s => s.Value).StandardDeviation();
                // Example: a mean of 1000.00 and a standard deviation of 0.50 give
                // standard-deviation lines at 999.50 and 1000.50, and 95% lines at 999.02 and
                // 1000.98.
                var xvm =
                new DataEditingTimeSeriesViewModel(xData, null,
                    $"{Strings.EastingLabel} ({Length.Projected2DUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = true,

                        AdditionalValue = xAdditional,
                        Average = xAvg,

                        StdDev = xStdDev,
                        StdDevHigh = xAvg + xStdDev,
                        StdDevLow = xAvg - xStdDev,

                        NinetyFiveHigh = xAvg + (xStdDev * 1.960),
                        NinetyFiveLow = xAvg - (xStdDev * 1.960)
                    };
                xvm.VerticalZoomVisible = false;
                xvm.HorizontalZoomVisible = false;

                // Same pattern as the easting chart, reading the Northing component of the
                // projected before position.
                var yData = new List<EditableChartObservation>();
                yData.AddRange(
                activeEpochs.Select(s =>
                    new EditableChartObservation<UsblEpoch>(
                        (d) => d.BeforeBeaconGeo2D.ToProjected2D().Northing.Projected2DValue, s, t => t.IsUsed,
                        s.TimeStamp,
                        s.Station.Color,
                        s.Station.Name)));

                // Northing of the configured starting beacon, drawn as the additional value.
                var yAdditional = cal.SelectedBeacon.Config.StartingBeaconGeo2D.ToProjected2D().Northing.Projected2DValue;
                var yAvg = activeEpochs.Where(s => s.IsUsed).Select(s => s.BeforeBeaconGeo2D.ToProjected2D().Northing.Projected2DValue).Average();
                var yStdDev = yData.Select(s => s.Value).StandardDeviation();
                var yvm =
                new DataEditingTimeSeriesViewModel(yData, null,
                    $"{Strings.NorthingLabel} ({Length.Projected2DUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = true,

                        AdditionalValue = yAdditional,
                        Average = yAvg,

                        StdDev = yStdDev,
                        StdDevHigh = yAvg + yStdDev,
                        StdDevLow = yAvg - yStdDev,

                        NinetyFiveHigh = yAvg + (yStdDev * 1.960),
                        NinetyFiveLow = yAvg - (yStdDev * 1.960)
                    };
                yvm.VerticalZoomVisible = false;
                yvm.HorizontalZoomVisible = false;

                // Elevation reads ElevationValue and is labelled with the elevation unit symbol
                // instead of the projected unit.
                var zData = new List<EditableChartObservation>();
                zData.AddRange(
                activeEpochs.Select(s =>
                    new EditableChartObservation<UsblEpoch>(
                        (d) => d.BeforeBeaconElevation.ElevationValue, s, t => t.IsUsed, s.TimeStamp,
                        s.Station.Color,
                        s.Station.Name)));

                // Configured starting elevation of the selected beacon, drawn as the additional
                // value.
                var zAdditional = cal.SelectedBeacon.Config.StartingBeaconElevation.ElevationValue;
                var zAvg = activeEpochs.Where(s => s.IsUsed).Select(s => s.BeforeBeaconElevation.ElevationValue).Average();
                var zStdDev = zData.Select(s => s.Value).StandardDeviation();
                var zvm =
                new DataEditingTimeSeriesViewModel(zData, null,
                    $"{Strings.ElevationLabel} ({Length.ElevationUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = true,

                        AdditionalValue = zAdditional,
                        Average = zAvg,

                        StdDev = zStdDev,
                        StdDevHigh = zAvg + zStdDev,
                        StdDevLow = zAvg - zStdDev,

                        NinetyFiveHigh = zAvg + (zStdDev * 1.960),
                        NinetyFiveLow = zAvg - (zStdDev * 1.960)
                    };
                zvm.VerticalZoomVisible = false;
                zvm.HorizontalZoomVisible = false;

                // The three time-series views are assigned together in one UI-thread call after
                // all view models are built.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BeforeBeaconEastingTimeSeriesView = new DataEditingTimeSeriesView
                        {DataContext = xvm};
                    BeforeBeaconNorthingTimeSeriesView = new DataEditingTimeSeriesView
                        {DataContext = yvm};
                    BeforeBeaconElevationTimeSeriesView = new DataEditingTimeSeriesView
                        {DataContext = zvm};
                });
            });
        }

        #region Before Beacon Positions

        public HistogramView BeforeBeaconEastingHistogramView { get; set; }
        public HistogramView BeforeBeaconNorthingHistogramView { get; set; }
        public HistogramView BeforeBeaconElevationHistogramView { get; set; }
        public DataEditingTimeSeriesView BeforeBeaconEastingTimeSeriesView { get; set; }
        public DataEditingTimeSeriesView BeforeBeaconNorthingTimeSeriesView { get; set; }
        public DataEditingTimeSeriesView BeforeBeaconElevationTimeSeriesView { get; set; }

        #endregion

        /// <summary>
        /// Same steps as the before beacon histograms, but reading BeaconGeo2D and BeaconElevation
        /// from the epochs in use.
        /// </summary>
        public async Task SetupAfterBeaconHistogramViews(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            var activeEpochs = cal.Epochs.Where(s => s.IsUsed).ToArray();

            await Task.Run(() =>
            {
                var vmEast =
                    new Histogram(activeEpochs.Select(s => s.BeaconGeo2D.ToProjected2D().Easting.Projected2DValue),
                        NumBuckets);
                var vmNorth =
                    new Histogram(activeEpochs.Select(s => s.BeaconGeo2D.ToProjected2D().Northing.Projected2DValue),
                        NumBuckets);
                // A single histogram of elevations over the epochs in use, with the shared bucket
                // count.
                var vmElev = new Histogram(activeEpochs.Select(s => s.BeaconElevation.Projected2DValue), NumBuckets);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AfterBeaconEastingHistogramView = new HistogramView
                        {DataContext = vmEast};
                    AfterBeaconNorthingHistogramView = new HistogramView
                        {DataContext = vmNorth};
                    AfterBeaconElevationHistogramView = new HistogramView
                        {DataContext = vmElev};
                });
            });
        }
        /// <summary>
        /// Mirrors the before beacon time series, using BeaconGeo2D and BeaconElevation. The
        /// additional value is the selected beacon's computed position rather than its configured
        /// start, so each chart sets the computed position against the per-epoch values.
        /// </summary>
        public async Task SetupAfterBeaconTimeSeriesViews(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            var activeEpochs = cal.Epochs.ToArray();

            await Task.Run(() =>
            {
                var xData = new List<EditableChartObservation>();
                xData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.BeaconGeo2D.ToProjected2D().Easting.Projected2DValue, s, t => t.IsUsed,
                            s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));
                // Computing the spread before the average does not change either result; both only
                // read the epochs.
                var xStdDev = xData.Select(s => s.Value).StandardDeviation();

                // Computed beacon easting of the selected beacon, drawn as the additional value.
                var xAdditional = cal.SelectedBeacon.ComputedBeaconGeo2D.ToProjected2D().Easting.Projected2DValue;
                // This average covers only epochs in use.
                var xAvg = activeEpochs.Where(s => s.IsUsed).Select(s => s.BeaconGeo2D.ToProjected2D().Easting.Projected2DValue).Average();
                var xvm =
                new DataEditingTimeSeriesViewModel(xData, null,
                    $"{Strings.EastingLabel} ({Length.Projected2DUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = true,

                        AdditionalValue = xAdditional,
                        Average = xAvg,

                        StdDev = xStdDev,
                        StdDevHigh = xAvg + xStdDev,
                        StdDevLow = xAvg - xStdDev,

                        NinetyFiveHigh = xAvg + (xStdDev * 1.960),
                        NinetyFiveLow = xAvg - (xStdDev * 1.960)
                    };
                xvm.VerticalZoomVisible = false;
                xvm.HorizontalZoomVisible = false;

                var yData = new List<EditableChartObservation>();
                yData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.BeaconGeo2D.ToProjected2D().Northing.Projected2DValue, s, t => t.IsUsed,
                            s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));

                // Computed beacon northing, drawn as the additional value.
                var yAdditional = cal.SelectedBeacon.ComputedBeaconGeo2D.ToProjected2D().Northing.Projected2DValue;
                var yAvg = activeEpochs.Where(s => s.IsUsed).Select(s => s.BeaconGeo2D.ToProjected2D().Northing.Projected2DValue).Average();
                var yStdDev = yData.Select(s => s.Value).StandardDeviation();

                var yvm =
                    new DataEditingTimeSeriesViewModel(yData, null,
                        $"{Strings.NorthingLabel} ({Length.Projected2DUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = true,

                        AdditionalValue = yAdditional,
                        Average = yAvg,

                        StdDev = yStdDev,
                        StdDevHigh = yAvg + yStdDev,
                        StdDevLow = yAvg - yStdDev,

                        NinetyFiveHigh = yAvg + (yStdDev * 1.960),
                        NinetyFiveLow = yAvg - (yStdDev * 1.960)
                    };
                yvm.VerticalZoomVisible = false;
                yvm.HorizontalZoomVisible = false;

                var zData = new List<EditableChartObservation>();
                zData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.BeaconElevation.ElevationValue, s, t => t.IsUsed, s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));

                // Spread over every plotted elevation, used or not.
                var zStdDev = zData.Select(s => s.Value).StandardDeviation();

                // Computed beacon elevation, drawn as the additional value.
                var zAdditional = cal.SelectedBeacon.ComputedBeaconElevation.ElevationValue;
                var zAvg = activeEpochs.Where(s => s.IsUsed).Select(s => s.BeaconElevation.ElevationValue).Average();
                var zvm =
                new DataEditingTimeSeriesViewModel(zData, null,
                        $"{Strings.ElevationLabel} ({Length.ElevationUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = true,

                        AdditionalValue = zAdditional,
                        Average = zAvg,

                        StdDev = zStdDev,
                        StdDevHigh = zAvg + zStdDev,
                        StdDevLow = zAvg - zStdDev,

                        NinetyFiveHigh = zAvg + (zStdDev * 1.960),
                        NinetyFiveLow = zAvg - (zStdDev * 1.960)
                    };
                zvm.VerticalZoomVisible = false;
                zvm.HorizontalZoomVisible = false;

                // The three after-beacon time-series views are assigned together on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AfterBeaconEastingTimeSeriesView =
                        new DataEditingTimeSeriesView
                            {DataContext = xvm};
                    AfterBeaconNorthingTimeSeriesView =
                        new DataEditingTimeSeriesView
                            {DataContext = yvm};
                    AfterBeaconElevationTimeSeriesView =
                        new DataEditingTimeSeriesView
                            {DataContext = zvm};
                });
            });
        }

        #region After Beacon Positions

        public HistogramView AfterBeaconEastingHistogramView { get; set; }
        public HistogramView AfterBeaconNorthingHistogramView { get; set; }
        public HistogramView AfterBeaconElevationHistogramView { get; set; }
        public DataEditingTimeSeriesView AfterBeaconEastingTimeSeriesView { get; set; }
        public DataEditingTimeSeriesView AfterBeaconNorthingTimeSeriesView { get; set; }
        public DataEditingTimeSeriesView AfterBeaconElevationTimeSeriesView { get; set; }

        #endregion

        /// <summary>
        /// Scatter plot of before beacon positions for every epoch. Each point pairs an easting
        /// selector and a northing selector over the same epoch and keeps the IsUsed predicate,
        /// timestamp and station colour and name.
        /// </summary>
        public async Task SetupBeforeScatterPlotView(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            var activeEpochs = cal.Epochs.ToArray();

            await Task.Run(() =>
            {
                // The list is typed as the base observation class so it can hold the two-value XY
                // observations.
                var data = new List<EditableChartObservation>();
                data.AddRange(
                    activeEpochs.Select(s =>
                        new XYEditableChartObservation<UsblEpoch>(
                            (d) => d.BeforeBeaconGeo2D.ToProjected2D().Easting.Projected2DValue,
                            (d) => d.BeforeBeaconGeo2D.ToProjected2D().Northing.Projected2DValue, s, t => t.IsUsed,
                            s.TimeStamp, s.Station.Color,
                            s.Station.Name)));

                // The view model takes the observation list and two axis-label strings. No average
                // or band values are set for scatter plots.
                var vm = new MultiScatterPlotViewModel(data, null,
                    $"{Strings.NorthingLabel} ({Length.Projected2DUnit.Symbol})",
                    $"{Strings.EastingLabel} ({Length.Projected2DUnit.Symbol})");
                vm.VerticalZoomVisible = false;
                vm.HorizontalZoomVisible = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BeforeScatterPlotView = new MultiScatterPlotView
                        {DataContext = vm};
                });
            });
        }
        /// <summary>
        /// Same as the before scatter plot, but reading BeaconGeo2D for every epoch and storing the
        /// view in AfterScatterPlotView.
        /// </summary>
        public async Task SetupAfterScatterPlotView(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;
            var activeEpochs = cal.Epochs.ToArray();

            await Task.Run(() =>
            {
                var data = new List<EditableChartObservation>();
                data.AddRange(
                    activeEpochs.Select(s =>
                        new XYEditableChartObservation<UsblEpoch>(
                            (d) => d.BeaconGeo2D.ToProjected2D().Easting.Projected2DValue,
                            (d) => d.BeaconGeo2D.ToProjected2D().Northing.Projected2DValue, s, t => t.IsUsed,
                            s.TimeStamp, s.Station.Color,
                            s.Station.Name)));

                var vm = new MultiScatterPlotViewModel(data, null,
                    $"{Strings.NorthingLabel} ({Length.Projected2DUnit.Symbol})",
                    $"{Strings.EastingLabel} ({Length.Projected2DUnit.Symbol})");
                vm.VerticalZoomVisible = false;
                vm.HorizontalZoomVisible = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AfterScatterPlotView = new MultiScatterPlotView
                        {DataContext = vm};
                });
            });
        }

        #region Position Positions

        public MultiScatterPlotView BeforeScatterPlotView { get; set; }
        public MultiScatterPlotView AfterScatterPlotView { get; set; }

        #endregion

        /// <summary>
        /// Scatter plot of the hydrophone position, projected from HydrophoneGeographic2D, for
        /// every epoch. The result is stored in VesselPositionPlotView. SetupAfterViews runs it
        /// first.
        /// </summary>
        public async Task SetupVesselPositionScatterPlotView(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;
            var activeEpochs = cal.Epochs.ToArray();

            await Task.Run(() =>
            {
                var data = new List<EditableChartObservation>();
                data.AddRange(
                    activeEpochs.Select(s =>
                        new XYEditableChartObservation<UsblEpoch>(
                            (d) => d.HydrophoneGeographic2D.ToProjected2D().Easting.Projected2DValue,
                            (d) => d.HydrophoneGeographic2D.ToProjected2D().Northing.Projected2DValue, s, t => t.IsUsed,
                            s.TimeStamp, s.Station.Color,
                            s.Station.Name)));

                var vm = new MultiScatterPlotViewModel(data, null,
                    $"{Strings.NorthingLabel} ({Length.Projected2DUnit.Symbol})",
                    $"{Strings.EastingLabel} ({Length.Projected2DUnit.Symbol})");
                vm.VerticalZoomVisible = false;
                vm.HorizontalZoomVisible = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    VesselPositionPlotView = new MultiScatterPlotView
                        {DataContext = vm};
                });
            });
        }
        public MultiScatterPlotView VesselPositionPlotView { get; set; }


        #region Before Observation Difference

        /// <summary>
        /// Per-axis before-adjustment residual views, filled by the two methods below.
        /// </summary>
        public HistogramView BeforeObsXHistogramView { get; set; }
        public HistogramView BeforeObsYHistogramView { get; set; }
        public HistogramView BeforeObsZHistogramView { get; set; }
        public DataEditingTimeSeriesView BeforeObsXTimeSeriesView { get; set; }
        public DataEditingTimeSeriesView BeforeObsYTimeSeriesView { get; set; }
        public DataEditingTimeSeriesView BeforeObsZTimeSeriesView { get; set; }

        /// <summary>
        /// Histograms of the X, Y and Z components of BeforeUsblResidual for epochs in use. Each
        /// component gets its own Histogram with the shared bucket count.
        /// </summary>
        public async Task SetupBeforeObsHistogramViews(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            var activeEpochs = cal.Epochs.Where(s=>s.IsUsed).ToArray();

            await Task.Run(() =>
            {
                var vmX =
                    new Histogram(activeEpochs.Select(s => s.BeforeUsblResidual.X.DistanceValue), NumBuckets);
                var vmY =
                    new Histogram(activeEpochs.Select(s => s.BeforeUsblResidual.Y.DistanceValue), NumBuckets);
                var vmZ =
                    new Histogram(activeEpochs.Select(s => s.BeforeUsblResidual.Z.DistanceValue), NumBuckets);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BeforeObsXHistogramView = new HistogramView
                        {DataContext = vmX};
                    BeforeObsYHistogramView = new HistogramView
                        {DataContext = vmY};
                    BeforeObsZHistogramView = new HistogramView
                        {DataContext = vmZ};
                });
            });
        }
        /// <summary>
        /// Per-axis residual time series for every epoch. The average line is fixed at 0. The bands
        /// are centred on zero and sized from the spread of the plotted values, unlike the
        /// slant-range charts, which take a stored RMS.
        /// </summary>
        public async Task SetupBeforeObsTimeSeriesViews(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            var activeEpochs = cal.Epochs.ToArray();

            await Task.Run(() =>
            {
                var xData = new List<EditableChartObservation>();
                xData.AddRange(
                activeEpochs.Select(s =>
                    new EditableChartObservation<UsblEpoch>(
                        (d) => d.BeforeUsblResidual.X.DistanceValue, s, t => t.IsUsed, s.TimeStamp,
                        s.Station.Color,
                        s.Station.Name)));

                // Example: a spread of 0.05 puts the standard-deviation lines at ±0.05 and the 95%
                // lines at ±0.098 around zero.
                var xAdditional = 0.0;
                // The spread covers every epoch's value, used or not, because xData is built from
                // all epochs.
                var xStdDev = xData.Select(s => s.Value).StandardDeviation();
                var xvm =
                new DataEditingTimeSeriesViewModel(xData, null,
                    $"{Strings.X} ({Length.DistanceUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = false,

                        AdditionalValue = xAdditional,
                        Average = xAdditional,

                        StdDev = xStdDev,
                        StdDevHigh = xAdditional + xStdDev,
                        StdDevLow = xAdditional - xStdDev,

                        NinetyFiveHigh = xAdditional + (xStdDev * 1.960),
                        NinetyFiveLow = xAdditional - (xStdDev * 1.960)

                    };
                xvm.VerticalZoomVisible = false;
                xvm.HorizontalZoomVisible = false;

                var yData = new List<EditableChartObservation>();
                yData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.BeforeUsblResidual.Y.DistanceValue, s, t => t.IsUsed, s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));

                // Y follows the same pattern: the average is fixed at 0 and the spread is taken
                // over all epochs.
                var yAdditional = 0.0;
                var yStdDev = yData.Select(s => s.Value).StandardDeviation();
                var yvm =
                new DataEditingTimeSeriesViewModel(yData, null,
                        $"{Strings.Y} ({Length.DistanceUnit.Symbol})")
                {
                    ShowAverage = true,
                    ShowNinetyFive = true,
                    ShowStdDev = true,
                    ShowAdditionalValue = false,

                    AdditionalValue = yAdditional,
                    Average = yAdditional,

                    StdDev = yStdDev,
                    StdDevHigh = yAdditional + yStdDev,
                    StdDevLow = yAdditional - yStdDev,

                    NinetyFiveHigh = yAdditional + (yStdDev * 1.960),
                    NinetyFiveLow = yAdditional - (yStdDev * 1.960)
                    };
                yvm.VerticalZoomVisible = false;
                yvm.HorizontalZoomVisible = false;

                var zData = new List<EditableChartObservation>();
                zData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.BeforeUsblResidual.Z.DistanceValue, s, t => t.IsUsed, s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));

                // Z follows the same pattern as X and Y.
                var zAdditional = 0.0;
                var zStdDev = zData.Select(s => s.Value).StandardDeviation();
                var zvm =
                new DataEditingTimeSeriesViewModel(zData, null,
                        $"{Strings.Z} ({Length.DistanceUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = false,

                        AdditionalValue = zAdditional,
                        Average = zAdditional,

                        StdDev = zStdDev,
                        StdDevHigh = zAdditional + zStdDev,
                        StdDevLow = zAdditional - zStdDev,

                        NinetyFiveHigh = zAdditional + (zStdDev * 1.960),
                        NinetyFiveLow = zAdditional - (zStdDev * 1.960)

                    };
                zvm.VerticalZoomVisible = false;
                zvm.HorizontalZoomVisible = false;

                // The three residual time-series views are created together on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BeforeObsXTimeSeriesView = new DataEditingTimeSeriesView
                        {DataContext = xvm};
                    BeforeObsYTimeSeriesView = new DataEditingTimeSeriesView
                        {DataContext = yvm};
                    BeforeObsZTimeSeriesView = new DataEditingTimeSeriesView
                        {DataContext = zvm};
                });
            });
        }

        #endregion
        #region After Observation Difference

        /// <summary>
        /// Per-axis residual views built from UsblResidual, filled by the two methods below.
        /// </summary>
        public HistogramView AfterObsXHistogramView { get; set; }
        public HistogramView AfterObsYHistogramView { get; set; }
        public HistogramView AfterObsZHistogramView { get; set; }
        public DataEditingTimeSeriesView AfterObsXTimeSeriesView { get; set; }
        public DataEditingTimeSeriesView AfterObsYTimeSeriesView { get; set; }
        public DataEditingTimeSeriesView AfterObsZTimeSeriesView { get; set; }

        /// <summary>
        /// Same steps as the before residual histograms, reading UsblResidual for epochs in use.
        /// </summary>
        public async Task SetupAfterObsHistogramViews(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            var activeEpochs = cal.Epochs.Where(s=>s.IsUsed).ToArray();

            await Task.Run(() =>
            {
                var vmX =
                    new Histogram(activeEpochs.Select(s => s.UsblResidual.X.DistanceValue), NumBuckets);
                var vmY =
                    new Histogram(activeEpochs.Select(s => s.UsblResidual.Y.DistanceValue), NumBuckets);
                var vmZ =
                    new Histogram(activeEpochs.Select(s => s.UsblResidual.Z.DistanceValue), NumBuckets);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AfterObsXHistogramView = new HistogramView
                        {DataContext = vmX};
                    AfterObsYHistogramView = new HistogramView
                        {DataContext = vmY};
                    AfterObsZHistogramView = new HistogramView
                        {DataContext = vmZ};
                });
            });
        }
        /// <summary>
        /// Same steps as the before residual time series, reading UsblResidual for every epoch,
        /// with bands around zero sized from the plotted spread.
        /// </summary>
        public async Task SetupAfterObsTimeSeriesViews(UsblCalibration cal)
        {
            // If there are no analyzed epochs, don't setup anything and get out
            if (!cal.Epochs.Any(s => s.IsUsed)) return;

            var activeEpochs = cal.Epochs.ToArray();

            await Task.Run(() =>
            {
                var xData = new List<EditableChartObservation>();
                xData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.UsblResidual.X.DistanceValue, s, t => t.IsUsed, s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));

                var xAdditional = 0.0;
                // The spread covers all epochs. Example: a spread of 0.02 gives ±0.02 and ±0.0392.
                var xStdDev = xData.Select(s => s.Value).StandardDeviation();
                var xvm =
                new DataEditingTimeSeriesViewModel(xData, null,
                        $"{Strings.X} ({Length.DistanceUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = false,

                        AdditionalValue = xAdditional,
                        Average = xAdditional,

                        StdDev = xStdDev,
                        StdDevHigh = xAdditional + xStdDev,
                        StdDevLow = xAdditional - xStdDev,

                        NinetyFiveHigh = xAdditional + (xStdDev * 1.960),
                        NinetyFiveLow = xAdditional - (xStdDev * 1.960)

                    };
                xvm.VerticalZoomVisible = false;
                xvm.HorizontalZoomVisible = false;

                var yData = new List<EditableChartObservation>();
                yData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.UsblResidual.Y.DistanceValue, s, t => t.IsUsed, s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));

                var yAdditional = 0.0;
                var yStdDev = yData.Select(s => s.Value).StandardDeviation();
                var yvm =
                new DataEditingTimeSeriesViewModel(yData, null,
                        $"{Strings.Y} ({Length.DistanceUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = false,

                        AdditionalValue = yAdditional,
                        Average = yAdditional,

                        StdDev = yStdDev,
                        StdDevHigh = yAdditional + yStdDev,
                        StdDevLow = yAdditional - yStdDev,

                        NinetyFiveHigh = yAdditional + (yStdDev * 1.960),
                        NinetyFiveLow = yAdditional - (yStdDev * 1.960)
                    };
                yvm.VerticalZoomVisible = false;
                yvm.HorizontalZoomVisible = false;

                var zData = new List<EditableChartObservation>();
                zData.AddRange(
                    activeEpochs.Select(s =>
                        new EditableChartObservation<UsblEpoch>(
                            (d) => d.UsblResidual.Z.DistanceValue, s, t => t.IsUsed, s.TimeStamp,
                            s.Station.Color,
                            s.Station.Name)));

                var zAdditional = 0.0;
                var zStdDev = zData.Select(s => s.Value).StandardDeviation();
                var zvm =
                    new DataEditingTimeSeriesViewModel(zData, null,
                        $"{Strings.Z} ({Length.DistanceUnit.Symbol})")
                    {
                        ShowAverage = true,
                        ShowNinetyFive = true,
                        ShowStdDev = true,
                        ShowAdditionalValue = false,

                        AdditionalValue = zAdditional,
                        Average = zAdditional,

                        StdDev = zStdDev,
                        StdDevHigh = zAdditional + zStdDev,
                        StdDevLow = zAdditional - zStdDev,

                        NinetyFiveHigh = zAdditional + (zStdDev * 1.960),
                        NinetyFiveLow = zAdditional - (zStdDev * 1.960)
                    };
                zvm.VerticalZoomVisible = false;
                zvm.HorizontalZoomVisible = false;

                // The three after-residual time-series views are assigned together on the UI
                // thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AfterObsXTimeSeriesView = new DataEditingTimeSeriesView
                        {DataContext = xvm};
                    AfterObsYTimeSeriesView = new DataEditingTimeSeriesView
                        {DataContext = yvm};
                    AfterObsZTimeSeriesView = new DataEditingTimeSeriesView
                        {DataContext = zvm};
                });
            });
        }

        #endregion

        /// <summary>
        /// Runs each before setup in turn. Every await completes, including its UI-thread view
        /// creation, before the next call starts, and an exception in one stops the ones after it.
        /// Each method repeats the used-epoch check, so when no epoch is in use every call returns
        /// at once and no view is replaced.
        /// </summary>
        public async Task SetupBeforeViews(UsblCalibration cal)
        {
            await SetupBeforeSlantRangeHistorgramView(cal);
            await SetupBeforeSlantRangeTimeSeriesView(cal);

            await SetupBeforeScatterPlotView(cal);
            await SetupBeforeBeaconHistogramViews(cal);
            await SetupBeforeBeaconTimeSeriesViews(cal);
            await SetupBeforeObsHistogramViews(cal);
            await SetupBeforeObsTimeSeriesViews(cal);
        }

        /// <summary>
        /// Runs the after setups in the same sequential way, starting with the hydrophone scatter
        /// plot. The same used-epoch check in each method decides whether any view is rebuilt.
        /// </summary>
        public async Task SetupAfterViews(UsblCalibration cal)
        {
            await SetupVesselPositionScatterPlotView(cal);
            await SetupAfterSlantRangeHistorgramView(cal);
            await SetupAfterSlantRangeTimeSeriesView(cal);

            await SetupAfterScatterPlotView(cal);
            await SetupAfterBeaconHistogramViews(cal);
            await SetupAfterBeaconTimeSeriesViews(cal);
            await SetupAfterObsHistogramViews(cal);
            await SetupAfterObsTimeSeriesViews(cal);
        }
    }
}
