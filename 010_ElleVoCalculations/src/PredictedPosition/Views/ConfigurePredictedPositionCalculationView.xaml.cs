/*
 * WPF user control whose constructor only loads the markup defined in the matching XAML file.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.PredictedPosition.Views
{
    public partial class ConfigurePredictedPositionCalculationView : UserControl
    {
        public ConfigurePredictedPositionCalculationView()
        {
            InitializeComponent();
        }
    }
}
