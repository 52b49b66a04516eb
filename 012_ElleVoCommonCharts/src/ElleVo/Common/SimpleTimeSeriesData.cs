using System.Collections.ObjectModel;

namespace ElleVo.Common
{
    /// <summary>
    /// Time series whose points are an observable collection, so a chart bound to SeriesData
    /// follows added and removed samples. Setting it sets the base SeriesData too, so the
    /// statistics of TimeSeriesData read the same points.
    /// </summary>
    public class SimpleTimeSeriesData : TimeSeriesData
    {
        private ObservableCollection<TimeSeriesItem> seriesData;

        public new ObservableCollection<TimeSeriesItem> SeriesData
        {
            get => seriesData;
            set
            {
                seriesData = value;
                base.SeriesData = value;
            }
        }
    }
}
