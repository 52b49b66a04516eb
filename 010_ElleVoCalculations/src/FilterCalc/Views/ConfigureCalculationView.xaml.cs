/*
 * WPF user control; all of its content comes from the XAML loaded by InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.FilterCalc.Views
{
    public partial class ConfigureCalculationView : UserControl
    {
        public ConfigureCalculationView()
        {
            InitializeComponent();
        }
    }
}
