/*
 * WPF user control whose constructor loads the markup defined in its XAML file.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.FilterCalc.Views
{
    public partial class CalculationStatus2View : UserControl
    {
        public CalculationStatus2View()
        {
            InitializeComponent();
        }
    }
}
