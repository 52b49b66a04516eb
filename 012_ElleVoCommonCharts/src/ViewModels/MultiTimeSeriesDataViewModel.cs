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
        public MultiTimeSeriesDataViewModel(IList<TimeSeriesData> items, bool showLegend)
        {
            Series = items.Select(i => new TimeSeriesDataViewModel(i)).ToList();
            ShowLegend = showLegend;
        }

        public IList<TimeSeriesDataViewModel> Series { get; }

        public bool ShowLegend { get; set; }
    }
}
