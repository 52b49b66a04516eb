/*
 * Sets up a scatter series of circle markers over a collection of timestamped residual items. The
 * time axis is bound to the timestamp's tick count, and the series titles are built from the item
 * and unit names. The constructor binds the given collection as the series source, so the chart
 * follows changes made to it.
 */
namespace ElleVo.IO.IxBlueIns.ViewModels
{
    using ElleVo.Common;
    using ElleVo.Common.Charts.Behaviors;
    using ElleVo.Common.Charts.ViewModels;
    using ElleVo.Common.ViewModel;

    internal class ResidualSeries : SeriesViewModel
    {
        private string labelPath;

        public ResidualSeries(string itemName, string unitName, AddRangeObservableCollection<TimeSeriesItem> items)
        {
            this.Items = items;

            this.SeriesType = SeriesType.Scatter;
            this.MarkerType = MarkerType.Circle;

            this.YPath = "Value";
            this.LabelPath = "Label";
            // Binding to Ticks gives the X axis a numeric value instead of a DateTime.
            this.XPath = "TimeStamp.Ticks";

            this.SeriesTitle = string.Format("{0} Residual:", itemName);
            this.YAxisTitle = string.Format("Residual ({0})", unitName);
            this.XAxisTitle = "Time";

            // The source is the same collection as Items, so items added to it appear on the
            // chart.
            this.Source = this.Items;
        }

        public AddRangeObservableCollection<TimeSeriesItem> Items { get; private set; }

        public string LabelPath
        {
            get
            {
                return this.labelPath;
            }

            set
            {
                if (this.labelPath != value)
                {
                    this.labelPath = value;
                    this.NotifyOfPropertyChange("LabelPath");
                }
            }
        }

        /// <summary>
        /// There is nothing to release, because the collection belongs to the caller.
        /// </summary>
        public override void Cleanup()
        {
        }
    }
}
