/*
 * Exposes one SimpleTimeSeriesData together with chart display options for binding. SeriesData
 * reads the wrapped object on every get. The date bounds raise RaisePropertyChanged on every set,
 * even when the value is unchanged. The other options are plain auto-properties that raise
 * nothing.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{
    public class SimpleTimeSeriesDataViewModel : ViewModelBase
    {
        public string ChartTitle {get;set;}
        public int TrendLinePeriod {get;set;}
        public SolidColorBrush TrendLineBrush {get;set;}
        public bool ShowLegend {get;set;}
        public string SeriesTitle {get;set;}
        public IEnumerable<TimeSeriesItem> SeriesData
        {
            get
            {
                return simpleTimeSeriesData.SeriesData;
            }
        }
        public bool IsYAxisInvertered { get; set; }

        private DateTime minimumDateTime;
        public DateTime MinimumDateTime
        {
            get => minimumDateTime;
            set
            {
                minimumDateTime = value;
                RaisePropertyChanged("MinimumDateTime");
            }
        }

        private DateTime maximumDateTime;
        public DateTime MaximumDateTime
        {
            get => maximumDateTime;
            set
            {
                maximumDateTime = value;
                RaisePropertyChanged("MaximumDateTime");
            }
        }

        readonly SimpleTimeSeriesData simpleTimeSeriesData;
        public SimpleTimeSeriesDataViewModel(SimpleTimeSeriesData item)
        {
            // The item is stored as given, and SeriesData relies on it being non-null.
            simpleTimeSeriesData = item;
        }
    }
}
