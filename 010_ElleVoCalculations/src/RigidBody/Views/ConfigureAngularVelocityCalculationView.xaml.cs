/*
 * Code-behind for a WPF user control whose constructor only loads the compiled XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views {
    /// <summary>
    /// Interaction logic for ConfigureAngularVelocityCalculationView.xaml
    /// </summary>
    public partial class ConfigureAngularVelocityCalculationView : UserControl {
        public ConfigureAngularVelocityCalculationView () {
            InitializeComponent ();
        }
    }
}
