/*
 * WPF user control with no logic of its own beyond loading its XAML markup in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.PredictedPosition.Views
{
    public partial class PredictedPositionCalculationStatusView : UserControl
    {
        public PredictedPositionCalculationStatusView()
        {
            InitializeComponent();
        }
    }
}
