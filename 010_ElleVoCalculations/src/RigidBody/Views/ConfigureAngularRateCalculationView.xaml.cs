/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views {
    /// <summary>
    /// Interaction logic for ConfigureAngularRateCalculationView.xaml
    /// </summary>
    public partial class ConfigureAngularRateCalculationView : UserControl {
        public ConfigureAngularRateCalculationView () {
            InitializeComponent ();
        }
    }
}
