/*
 * WPF user control code-behind; construction just loads the markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class CalculationsStatusView : UserControl
    {
        public CalculationsStatusView()
        {
            InitializeComponent();
        }
    }
}
