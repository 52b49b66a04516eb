/*
 * Color-mapping settings, namely auto mode, gamma, and bottom and top thresholds, that raise
 * property-change notifications.
 */
using System.ComponentModel;

namespace ElleVo.IO.TeledyneProViewer.ProViewerX.Interfaces
{
    public interface IColorMapper : INotifyPropertyChanged
    {
        bool AutoMode { get; set; }

        double Gamma { get; set; }

        int BottomThreshold { get; set; }

        int TopThreshold { get; set; }
    }
}
