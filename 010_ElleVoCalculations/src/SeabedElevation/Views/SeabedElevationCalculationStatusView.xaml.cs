/*
 * WPF user control code-behind; the constructor does nothing but load the control's XAML markup
 * via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.SeabedElevation.Views
{
    public partial class SeabedElevationCalculationStatusView : UserControl
    {
        public SeabedElevationCalculationStatusView()
        {
            InitializeComponent();
        }
    }
}
