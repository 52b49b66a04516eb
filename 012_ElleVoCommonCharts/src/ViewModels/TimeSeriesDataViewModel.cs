/*
 * Presents one TimeSeriesData's points and summary statistics (average, standard deviation band
 * and ninety-five band) for binding, reading each value from the wrapped object on every get. Each
 * Show flag raises a notification for itself and for the statistics that belong to it, so bound
 * views read those values again. The statistic getters return the same numbers whatever the flags
 * are set to.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    public class TimeSeriesDataViewModel : BindableObject
    {
        public IEnumerable<TimeSeriesItem> SeriesData
        {
            get
            {
                // The wrapped object must be a SimpleTimeSeriesData at run time; otherwise this
                // cast throws InvalidCastException.
                return ((SimpleTimeSeriesData)timeSeriesData).SeriesData;
            }
        }
        public double Average
        {
            get
            {
                return timeSeriesData.Average;
            }
        }
        public double StdDev
        {
            get
            {
                return timeSeriesData.StdDev;
            }
        }
        public double StdDevHigh
        {
            get
            {
                return timeSeriesData.StdDevHigh;
            }
        }
        public double StdDevLow
        {
            get
            {
                return timeSeriesData.StdDevLow;
            }
        }
        public double NinetyFiveHigh
        {
            get
            {
                return timeSeriesData.NinetyFiveHigh;
            }
        }
        public double NinetyFiveLow
        {
            get
            {
                return timeSeriesData.NinetyFiveLow;
            }
        }
        /// <summary>
        /// These two are plain auto-properties, so later changes raise no notification.
        /// </summary>
        public bool IsYAxisInvertered { get; set; }
        public MarkerType MarkerType { get; set; }

        private bool showAverage;
        public bool ShowAverage
        {
            get
            {
                return showAverage;
            }
            set
            {
                // Raises both notifications on every set, even when the flag does not change.
                showAverage = value;
                RaisePropertyChanged("ShowAverage");
                RaisePropertyChanged("Average");
            }
        }

        private bool showStdDev;
        public bool ShowStdDev
        {
            get
            {
                return showStdDev;
            }
            set
            {
                // Three statistics belong to this flag, so all three names are raised after the
                // flag itself.
                showStdDev = value;
                RaisePropertyChanged("ShowStdDev");
                RaisePropertyChanged("StdDev");
                RaisePropertyChanged("StdDevHigh");
                RaisePropertyChanged("StdDevLow");
            }
        }

        private bool showNinetyFive;
        public bool ShowNinetyFive
        {
            get
            {
                return showNinetyFive;
            }
            set
            {
                showNinetyFive = value;
                RaisePropertyChanged("ShowNinetyFive");
                RaisePropertyChanged("NinetyFiveHigh");
                RaisePropertyChanged("NinetyFiveLow");
            }
        }

        readonly TimeSeriesData timeSeriesData;
        public TimeSeriesDataViewModel(TimeSeriesData item)
        {
            timeSeriesData = item;
        }
    }
}
