/*
 * WPF user control code-behind that just loads its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Usbl.Views
{
    public partial class UsblCalculationStatusView : UserControl
    {
        public UsblCalculationStatusView()
        {
            InitializeComponent();
        }
    }
}
