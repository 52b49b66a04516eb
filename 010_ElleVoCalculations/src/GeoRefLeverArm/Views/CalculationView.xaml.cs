/*
 * WPF user control with no logic beyond loading its XAML markup in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.GeoRefLeverArm.Views
{
    public partial class CalculationView : UserControl
    {
        public CalculationView()
        {
            InitializeComponent();
        }
    }
}
