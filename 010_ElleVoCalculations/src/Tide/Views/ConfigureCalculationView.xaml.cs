/*
 * WPF user control code-behind that just loads its XAML through InitializeComponent when
 * constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Tide.Views
{
    public partial class ConfigureCalculationView : UserControl
    {
        public ConfigureCalculationView()
        {
            InitializeComponent();
        }
    }
}
