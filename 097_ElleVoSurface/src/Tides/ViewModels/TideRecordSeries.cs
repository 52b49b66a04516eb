/*
 * Chart series that plots tide records as a time series of square markers, with Items as its bound
 * source. The constructor maps Y to each item's Value and X to its timestamp ticks, and builds the
 * titles from the datum label and unit. UpdateData adds the time window to the title and refills
 * Items with one point per record, taken from the record's UTC time and elevation value. A
 * TideToolTip view uses this series as its data context.
 */
using System.Linq;
using ElleVo.Common.Time;

namespace ElleVo.Surface.Tides.ViewModels
{
    internal class TideRecordSeries : ElleVo.Common.Charts.ViewModels.SeriesViewModel
    {
        private string labelPath;

        public TideRecordSeries(string datumLabel, string unitName)
        {
            Items = new ElleVo.Common.ViewModel.AddRangeObservableCollection<ElleVo.Common.TimeSeriesItem>();
            SeriesType = ElleVo.Common.Charts.Behaviors.SeriesType.TimeSeries;
            MarkerType = ElleVo.Common.Charts.ViewModels.MarkerType.Square;
            YPath = "Value";
            LabelPath = "Label";
            XPath = "TimeStamp.Ticks";
            SeriesTitle = $"Tide: {datumLabel}";
            YAxisTitle = $"{datumLabel} ({unitName})";
            XAxisTitle = "Time";
            Source = Items;
            ToolTip = new ElleVo.Surface.Tides.Views.TideToolTip() { DataContext = this };
        }

        public ElleVo.Common.ViewModel.AddRangeObservableCollection<ElleVo.Common.TimeSeriesItem> Items { get; private set; }

        public string LabelPath
        {
            get
            {
                return labelPath;
            }
            set
            {
                // Raises the notification only when the path actually changes.
                if (labelPath != value)
                {
                    labelPath = value;
                    NotifyOfPropertyChange("LabelPath");
                }
            }
        }

        public void UpdateData(string datumLabel, string unitName, System.Collections.Generic.IList<ElleVo.NavViewCore.Tides.TideRecord> records, System.DateTime startTimeUtc, System.DateTime endTimeUtc)
        {
            // With no records the points are cleared but the titles keep their previous text; a
            // null list throws from Any.
            if (!records.Any())
            {
                Items.Clear();
                return;
            }
            SeriesTitle = $"Tide: {datumLabel} ({startTimeUtc.ToUserString()}-{endTimeUtc.ToUserString()})";
            YAxisTitle = $"{datumLabel} ({unitName})";
            Items.Reset(records.Select(s => new ElleVo.Common.TimeSeriesItem { TimeStamp = s.DateTimeUtc, Value = s.Tide.ElevationValue }));
        }

        public override void Cleanup()
        {
        }
    }
}
