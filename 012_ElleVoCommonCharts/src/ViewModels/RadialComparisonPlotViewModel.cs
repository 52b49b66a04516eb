/*
 * Holds the axis settings and the primary and secondary point sets for a radial comparison chart.
 * The constructor fixes the range, interval, start angle and labels, and each UpdateLists call
 * rebuilds both sets and ValueString.
 */
using ElleVo.Common.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace ElleVo.Common.Charts.ViewModels
{
    public class RadialComparisonPlotViewModel : BindableObject
    {
        /// <summary>
        /// The arguments go straight into the backing fields, so no change notification is raised
        /// during construction. ChartTitle defaults to an empty string and ValueLabel to "Value".
        /// </summary>
        public RadialComparisonPlotViewModel(double minValue, double maxValue, double interval, double startAngleOffset,
            string valueLabel = "Value", string chartTitle = "")
        {
            PrimaryItems = new ObservableCollection<IRadialComparisonInfo>();
            SecondaryItems = new ObservableCollection<IRadialComparisonInfo>();
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.interval = interval;
            this.startAngleOffset = startAngleOffset;
            this.valueLabel = valueLabel;
            this.chartTitle = chartTitle;
        }

        #region Properties
        private string chartTitle;
        public string ChartTitle
        {
            get => chartTitle;
            set
            {
                chartTitle = value;
                NotifyOfPropertyChange(nameof(ChartTitle));
            }
        }

        private double minValue;
        public double MinValue
        {
            get => minValue;
            set
            {
                minValue = value;
                NotifyOfPropertyChange(nameof(MinValue));
            }
        }

        private double maxValue;
        public double MaxValue
        {
            get => maxValue;
            set
            {
                maxValue = value;
                NotifyOfPropertyChange(nameof(MaxValue));
            }
        }

        private double startAngleOffset;
        public double StartAngleOffset
        {
            get => startAngleOffset;
            set
            {
                startAngleOffset = value;
                NotifyOfPropertyChange(nameof(StartAngleOffset));
            }
        }

        private double interval;
        public double Interval
        {
            get => interval;
            set
            {
                interval = value;
                NotifyOfPropertyChange(nameof(Interval));
            }
        }

        private string valueLabel;
        public string ValueLabel
        {
            get => valueLabel;
            set
            {
                valueLabel = value;
                NotifyOfPropertyChange(nameof(ValueLabel));
            }
        }

        private string valueString;
        /// <summary>
        /// Holds the text of the latest primary item and is shown beside ValueLabel. It stays null
        /// until an update contains a primary item.
        /// </summary>
        public string ValueString
        {
            get => valueString;
            set
            {
                valueString = value;
                NotifyOfPropertyChange(nameof(ValueString));
            }
        }

        public ObservableCollection<IRadialComparisonInfo> PrimaryItems { get; set; }

        public ObservableCollection<IRadialComparisonInfo> SecondaryItems { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Runs on the UI thread through a blocking Dispatcher.Invoke because the collections are
        /// bound. Unlike the pitch/roll view models, it has no try/catch, so an exception from an
        /// item reaches the caller. An empty sequence clears both lists and leaves ValueString
        /// unchanged.
        /// </summary>
        public void UpdateLists(IEnumerable<IRadialComparisonInfo> items)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                PrimaryItems.Clear();
                SecondaryItems.Clear();

                foreach (var item in items)
                {
                    // PriorityIndex 1 marks primary points. With several, ValueString ends up
                    // holding the last one's text.
                    if (item.PriorityIndex == 1)
                    {
                        PrimaryItems.Add(item);
                        ValueString = item.ValueString;
                    }
                    else
                    {
                        SecondaryItems.Add(item);
                    }
                }
            });
        }
        #endregion
    }
}
