/*
 * WPF user control code-behind; its constructor only calls InitializeComponent to build the XAML
 * layout.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteMotion.Views
{
    public partial class SMAFilterConfigurationView : UserControl
    {
        public SMAFilterConfigurationView()
        {
            InitializeComponent();
        }
    }
}
