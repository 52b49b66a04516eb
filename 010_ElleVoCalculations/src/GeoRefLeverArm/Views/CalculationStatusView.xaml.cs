/*
 * WPF user control; its constructor only loads the matching XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.GeoRefLeverArm.Views
{
    public partial class CalculationStatusView : UserControl
    {
        public CalculationStatusView()
        {
            InitializeComponent();
        }
    }
}
