/*
 * WPF user control with no logic beyond loading its XAML markup in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.FilterCalc.Views
{
    public partial class ConfigureCalculation2View : UserControl
    {
        public ConfigureCalculation2View()
        {
            InitializeComponent();
        }
    }
}
