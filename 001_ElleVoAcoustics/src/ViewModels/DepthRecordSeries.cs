/*
 * Charts tide elevations over time as a scatter series bound to an observable list. UpdateData
 * replaces the whole list from tide records and retitles the chart. Add and Clear change the list
 * one live point at a time on the UI dispatcher, and Add keeps no more than MaxCount points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Tides;

namespace ElleVo.Acoustics.ViewModels
{
    public class DepthRecordSeries : SeriesViewModel
    {
        private string labelPath;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="datumLabel">the name of the tide datum for example HAT</param>
        /// <param name="unitName"> the name of the unit for example Meters</param>
        public DepthRecordSeries(string datumLabel, string unitName)
        {
            Items = new AddRangeObservableCollection<TimeSeriesItem>();
            SeriesType = SeriesType.ScatterSeries;
            MarkerType = MarkerType.Circle;
            YPath = "Value";
            LabelPath = "Label";
            // X is plotted from the timestamp's tick count, so time is a plain number on the axis.
            XPath = "TimeStamp.Ticks";
            SeriesTitle = string.Format("Tide: {0}", datumLabel);
            YAxisTitle = string.Format("{0} ({1})", datumLabel, unitName);
            XAxisTitle = "Time";
            Source = Items;
            // This default cap means the 21st live point pushes out the oldest.
            MaxCount = 20;
        }

        public AddRangeObservableCollection<TimeSeriesItem> Items { get; private set; }

        public int MaxCount { get; set; }

        /// <summary>
        /// Raises a change notification only when the path actually changes.
        /// </summary>
        public string LabelPath
        {
            get
            {
                return labelPath;
            }
            set
            {
                if (labelPath != value)
                {
                    labelPath = value;
                    NotifyOfPropertyChange("LabelPath");
                }
            }
        }

        /// <summary>
        /// An empty record list clears the points and leaves the titles from the previous call
        /// unchanged.
        /// </summary>
        public void UpdateData(string datumLabel, string unitName,
            IList<TideRecord> records, DateTime startTimeUtc, DateTime endTimeUtc)
        {
            if (!records.Any())
            {
                Items.Clear();
                return;
            }

            SeriesTitle = string.Format("Tide: {0} ({1}-{2})", datumLabel, startTimeUtc.ToUserString(), endTimeUtc.ToUserString());
            YAxisTitle = string.Format("{0} ({1})", datumLabel, unitName);
            // Reset replaces every existing point with one point per record, using the record's
            // UTC time and its tide elevation value.
            Items.Reset(records.Select(s => new TimeSeriesItem() { TimeStamp = s.DateTimeUtc, Value = s.Tide.ElevationValue }));   
        }

        /// <summary>
        /// Invoke runs synchronously on the UI thread. Each call appends one point, then drops
        /// index 0 if the count is over MaxCount. With MaxCount 20, the list stays at 20 once it is
        /// full.
        /// </summary>
        public void Add(TimeSeriesItem tideRecord)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Items.Add(tideRecord);
                if (Items.Count > MaxCount)
                {
                    Items.RemoveAt(0);
                }
            });
        }

        /// <summary>
        /// Clearing also goes through the dispatcher, like Add.
        /// </summary>
        public void Clear()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Items.Clear();
            });
        }

        public override void Cleanup()
        {
        }

    }
}
