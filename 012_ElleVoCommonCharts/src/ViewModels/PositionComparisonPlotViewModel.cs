/*
 * Splits position sources into a primary list and a secondary list for a comparison plot. It also
 * mirrors the position of the source with priority index 1 in its own Latitude and Longitude.
 */
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PositionComparisonPlotViewModel : BindableObject
    {
        #region Constructor

        public PositionComparisonPlotViewModel()
        {
            PrimarySources = new ObservableCollection<IPositionComparisonInfo>();
            SecondarySources = new ObservableCollection<IPositionComparisonInfo>();
            // Both start as Invalid until UpdateLists sees a primary source.
            latitude = Latitude.Invalid;
            longitude = Longitude.Invalid;
        }

        #endregion

        #region Fields

        private Latitude latitude;
        private Longitude longitude;

        #endregion

        #region Properties

        public Latitude Latitude
        {
            get { return latitude; }
            set
            {
                latitude = value;
                NotifyOfPropertyChange("Latitude");
            }
        }

        public Longitude Longitude
        {
            get { return longitude; }
            set
            {
                longitude = value;
                NotifyOfPropertyChange("Longitude");
            }
        }

        #endregion

        #region Methods

        public void UpdateLists(IEnumerable<IPositionComparisonInfo> items)
        {
            // Invoke runs the whole refresh synchronously on the application dispatcher, so the
            // collections change on the UI thread and the caller waits until it finishes; items is
            // also enumerated there.
            Application.Current.Dispatcher.Invoke(() =>
            {
                PrimarySources.Clear();
                SecondarySources.Clear();

                foreach (IPositionComparisonInfo item in items)
                {
                    // Only priority index 1 counts as primary. If several items have it, the last
                    // one's position wins; if none has it, Latitude and Longitude keep their
                    // previous values rather than being reset.
                    if (item.PriorityIndex == 1)
                    {
                        PrimarySources.Add(item);
                        Latitude = item.Latitude;
                        Longitude = item.Longitude;
                    }
                    else
                    {
                        SecondarySources.Add(item);
                    }
                }
            });
        }

        #endregion

        #region Children Properties

        public ObservableCollection<IPositionComparisonInfo> PrimarySources { get; set; }
        public ObservableCollection<IPositionComparisonInfo> SecondarySources { get; set; }

        #endregion
    }
}
