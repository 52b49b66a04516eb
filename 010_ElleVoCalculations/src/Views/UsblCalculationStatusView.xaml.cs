/*
 * Code-behind for a WPF user control; construction only calls InitializeComponent on the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class UsblCalculationStatusView : UserControl
    {
        public UsblCalculationStatusView()
        {
            InitializeComponent();
        }
    }
}
