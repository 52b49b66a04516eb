/*
 * Loads the XAML of the auto depth threshold settings control; the constructor does nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureAutoDepthThresholdSettingsView : UserControl
    {
        public ConfigureAutoDepthThresholdSettingsView()
        {
            InitializeComponent();
        }
    }
}
