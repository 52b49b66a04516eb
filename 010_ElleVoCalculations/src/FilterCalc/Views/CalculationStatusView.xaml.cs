/*
 * WPF user control whose constructor just calls InitializeComponent to load its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.FilterCalc.Views
{
    public partial class CalculationStatusView : UserControl
    {
        public CalculationStatusView()
        {
            InitializeComponent();
        }
    }
}
