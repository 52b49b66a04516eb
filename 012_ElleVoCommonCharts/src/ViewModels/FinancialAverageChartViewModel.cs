using System;
using Caliburn.Micro;

namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// Data of the price chart (FinancialAverageChartView): the items, and the optional time
    /// window it shows. Filled through the WithData and WithStartEnd extensions.
    /// </summary>
    public class FinancialAverageChartViewModel : PropertyChangedBase
    {
        private DateTime? startTime;
        private DateTime? endTime;

        public BindableCollection<FinancialItem> Items { get; } = new BindableCollection<FinancialItem>();

        /// <summary>
        /// Start of the window shown; null shows from the first item.
        /// </summary>
        public DateTime? StartTime
        {
            get => startTime;
            set
            {
                if (startTime != value)
                {
                    startTime = value;
                    NotifyOfPropertyChange(nameof(StartTime));
                }
            }
        }

        /// <summary>
        /// End of the window shown; null shows up to the last item.
        /// </summary>
        public DateTime? EndTime
        {
            get => endTime;
            set
            {
                if (endTime != value)
                {
                    endTime = value;
                    NotifyOfPropertyChange(nameof(EndTime));
                }
            }
        }
    }
}
