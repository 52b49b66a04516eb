/*
 * Code-behind of a WPF user control; construction only loads the XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class GpsSatelliteStatusToolView : UserControl
    {
        public GpsSatelliteStatusToolView()
        {
            InitializeComponent();
        }
    }
}
