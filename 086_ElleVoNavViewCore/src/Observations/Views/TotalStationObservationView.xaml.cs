/*
 * WPF code-behind for TotalStationObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class TotalStationObservationView : UserControl
    {
        public TotalStationObservationView()
        {
            InitializeComponent();
        }
    }
}
