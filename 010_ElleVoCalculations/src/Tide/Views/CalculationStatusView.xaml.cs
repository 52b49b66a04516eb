/*
 * Code-behind for a WPF user control; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Tide.Views
{
    public partial class CalculationStatusView : UserControl
    {
        public CalculationStatusView()
        {
            InitializeComponent();
        }
    }
}
