/*
 * Keeps the satellite entries for a signal-strength bar chart; each UpdateData call replaces the
 * whole set.
 */
using Caliburn.Micro;
using System.Collections.Generic;
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{

    /// <summary>
    /// Used to display Satellite signal strength
    /// </summary>
    public class SatelliteBarChartViewModel
    {
        public double FontSize { get; set; } = 14;
        public SolidColorBrush ForegroundBrush { get; set; } = Brushes.DarkGray;

        public SatelliteBarChartViewModel()
        {
            SatelliteInfo = new BindableCollection<SatelliteInfo>();
        }

        public BindableCollection<SatelliteInfo> SatelliteInfo { get; set; }

        public void UpdateData(IEnumerable<SatelliteInfo> newInfo)
        {
            // Clear then AddRange, so the old entries are dropped even when newInfo is empty.
            SatelliteInfo.Clear();
            SatelliteInfo.AddRange(newInfo);
        }
    }
}
