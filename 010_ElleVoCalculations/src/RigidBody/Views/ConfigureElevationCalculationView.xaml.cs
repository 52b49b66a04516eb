/*
 * Code-behind for a WPF user control whose constructor only runs InitializeComponent to load its
 * XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views {
    /// <summary>
    /// Interaction logic for ConfigureElevationCalculationView.xaml
    /// </summary>
    public partial class ConfigureElevationCalculationView : UserControl {
        public ConfigureElevationCalculationView () {
            InitializeComponent ();
        }
    }
}
