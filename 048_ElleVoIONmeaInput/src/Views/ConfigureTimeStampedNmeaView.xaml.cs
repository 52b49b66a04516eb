/*
 * WPF user control code-behind; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class ConfigureTimeStampedNmeaView : UserControl
    {
        public ConfigureTimeStampedNmeaView()
        {
            InitializeComponent();
        }
    }
}
