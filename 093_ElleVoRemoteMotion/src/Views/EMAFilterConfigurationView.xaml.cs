/*
 * Code-behind for a WPF user control; construction only calls InitializeComponent to load its
 * XAML.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteMotion.Views
{
    public partial class EMAFilterConfigurationView : UserControl
    {
        public EMAFilterConfigurationView()
        {
            InitializeComponent();
        }
    }
}
