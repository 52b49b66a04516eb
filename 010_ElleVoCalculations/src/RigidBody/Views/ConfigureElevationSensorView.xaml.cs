/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent to load its
 * markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views {
    /// <summary>
    /// Interaction logic for ConfigureElevationSensorView.xaml
    /// </summary>
    public partial class ConfigureElevationSensorView : UserControl {
        public ConfigureElevationSensorView () {
            InitializeComponent ();
        }
    }
}
