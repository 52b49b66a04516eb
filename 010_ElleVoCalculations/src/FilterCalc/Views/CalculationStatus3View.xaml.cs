/*
 * WPF user control; its constructor only loads the matching XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.FilterCalc.Views
{
    public partial class CalculationStatus3View : UserControl
    {
        public CalculationStatus3View()
        {
            InitializeComponent();
        }
    }
}
