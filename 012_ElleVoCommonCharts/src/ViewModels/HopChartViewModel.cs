/*
 * Builds a hop chart screen from a time series. SeriesData holds the hops as given.
 * InvalidAreaData holds one point per hop, at the same timestamp, valued -1 where the hop falls
 * inside a deployed window and its value fails IsValid, and NaN everywhere else.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Charts.ViewModels
{
    public class HopChartViewModel : Screen
    {
        public HopChartViewModel(IEnumerable<TimeSeriesItem> hops, string chartTitle, DeployedTimes deployedTimes)
        {
            DisplayName = "Hop Chart";
            ChartTitle = chartTitle;
            SeriesData = new ObservableCollection<TimeSeriesItem>(hops);
            InvalidAreaData = new ObservableCollection<TimeSeriesItem>(hops.Select(s=> new TimeSeriesItem{TimeStamp = s.TimeStamp, Value = InvalidValue(s.Value, deployedTimes.IsDeployed(s.TimeStamp), -1)}));
            // Starts empty; the deployedTimes argument is used only for the IsDeployed checks
            // above.
            DeployedTimes = new ObservableCollection<TimeSeriesItem>();
        }

        public string ChartTitle { get; set; }

        public ObservableCollection<TimeSeriesItem> SeriesData { get; set; }
        public ObservableCollection<TimeSeriesItem> InvalidAreaData { get; set; }
        public ObservableCollection<TimeSeriesItem> DeployedTimes { get; set; }

        /// <summary>
        /// Only the deployed-and-invalid case returns maxValue, which the constructor passes as -1;
        /// deployed with a valid value, or not deployed at all, returns NaN.
        /// </summary>
        private static double InvalidValue(double value, bool isDeployed, double maxValue)
        {
            if (isDeployed)
            {
                if(value.IsValid())
                    return double.NaN;
                return maxValue;
            }
            return double.NaN;
        }

    }
}
