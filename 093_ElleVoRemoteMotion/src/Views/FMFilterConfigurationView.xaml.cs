/*
 * WPF user control code-behind whose constructor only builds the layout declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteMotion.Views
{
    public partial class FMFilterConfigurationView : UserControl
    {
        public FMFilterConfigurationView()
        {
            InitializeComponent();
        }
    }
}
