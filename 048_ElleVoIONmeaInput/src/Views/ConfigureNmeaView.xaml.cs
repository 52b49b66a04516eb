/*
 * Code-behind for the NMEA configuration view; it loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class ConfigureNmeaView : UserControl
    {
        public ConfigureNmeaView()
        {
            InitializeComponent();
        }
    }
}
