/*
 * Wraps each TimeSeriesData in its own TimeSeriesDataViewModel, keeping the input order, and holds
 * the reference values drawn over all series on one chart. Series is built once in the constructor
 * and has no setter. The reference values, their Show flags, the Y range, MaxTime and the tooltips
 * are stored through SetProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// Several time series shown together on one chart, each through its own
    /// TimeSeriesDataViewModel, in the order given.
    /// </summary>
    public class MultiTimeSeriesDataViewModel : BindableObject
    {
        /// <summary>
        /// ToList projects eagerly, so later changes to the items list add or remove no series; an
        /// empty list gives no series and a null list makes Select throw.
        /// </summary>
        public MultiTimeSeriesDataViewModel(IList<TimeSeriesData> items, bool showLegend)
        {
            Series = items.Select(i => new TimeSeriesDataViewModel(i)).ToList();
            ShowLegend = showLegend;
        }

        public IList<TimeSeriesDataViewModel> Series { get; }

        /// <summary>
        /// Unlike the properties below, setting it raises no change notification.
        /// </summary>
        public bool ShowLegend { get; set; }

        // The reference lines and ranges that a residual chart draws over the series: the average,
        // the one-sigma and 95 % bands (each with its tooltip), the Y range and the end of the time
        // axis.

        private double average;
        public double Average
        {
            get => average;
            set => SetProperty(ref average, value);
        }

        private bool showAverage;
        public bool ShowAverage
        {
            get => showAverage;
            set => SetProperty(ref showAverage, value);
        }

        private double stdDev;
        public double StdDev
        {
            get => stdDev;
            set => SetProperty(ref stdDev, value);
        }

        private double stdDevHigh;
        public double StdDevHigh
        {
            get => stdDevHigh;
            set => SetProperty(ref stdDevHigh, value);
        }

        private double stdDevLow;
        public double StdDevLow
        {
            get => stdDevLow;
            set => SetProperty(ref stdDevLow, value);
        }

        private bool showStdDev;
        public bool ShowStdDev
        {
            get => showStdDev;
            set => SetProperty(ref showStdDev, value);
        }

        private double ninetyFiveHigh;
        public double NinetyFiveHigh
        {
            get => ninetyFiveHigh;
            set => SetProperty(ref ninetyFiveHigh, value);
        }

        private double ninetyFiveLow;
        public double NinetyFiveLow
        {
            get => ninetyFiveLow;
            set => SetProperty(ref ninetyFiveLow, value);
        }

        private bool showNinetyFive;
        public bool ShowNinetyFive
        {
            get => showNinetyFive;
            set => SetProperty(ref showNinetyFive, value);
        }

        /// <summary>
        /// MinY and MaxY are stored independently; nothing keeps MinY below MaxY.
        /// </summary>
        private double minY;
        public double MinY
        {
            get => minY;
            set => SetProperty(ref minY, value);
        }

        private double maxY;
        public double MaxY
        {
            get => maxY;
            set => SetProperty(ref maxY, value);
        }

        /// <summary>
        /// Holds DateTime.MinValue until the owner sets it.
        /// </summary>
        private DateTime maxTime;
        public DateTime MaxTime
        {
            get => maxTime;
            set => SetProperty(ref maxTime, value);
        }

        private string avgToolTip;
        public string AvgToolTip
        {
            get => avgToolTip;
            set => SetProperty(ref avgToolTip, value);
        }

        private string stdToolTip;
        public string StdToolTip
        {
            get => stdToolTip;
            set => SetProperty(ref stdToolTip, value);
        }

        private string std95ToolTip;
        public string Std95ToolTip
        {
            get => std95ToolTip;
            set => SetProperty(ref std95ToolTip, value);
        }
    }
}
