/*
 * WPF user control whose constructor loads the markup defined in its XAML file.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.GeoRefLeverArm.Views
{
    public partial class CalculationConfigView : UserControl
    {
        public CalculationConfigView()
        {
            InitializeComponent();
        }
    }
}
