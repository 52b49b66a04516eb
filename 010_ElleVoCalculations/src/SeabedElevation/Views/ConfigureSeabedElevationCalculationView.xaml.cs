/*
 * Code-behind for a WPF user control; construction only loads its XAML markup through
 * InitializeComponent, with no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.SeabedElevation.Views
{
    public partial class ConfigureSeabedElevationCalculationView : UserControl
    {
        public ConfigureSeabedElevationCalculationView()
        {
            InitializeComponent();
        }
    }
}
