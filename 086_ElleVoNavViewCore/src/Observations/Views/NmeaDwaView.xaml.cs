/*
 * Code-behind for the NMEA DWA view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaDwaView : UserControl
    {
        public NmeaDwaView()
        {
            InitializeComponent();
        }
    }
}
