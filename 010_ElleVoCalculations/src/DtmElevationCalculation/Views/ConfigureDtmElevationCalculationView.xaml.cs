/*
 * Code-behind that builds the DTM elevation calculation configuration view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.DtmElevationCalculation.Views
{
    public partial class ConfigureDtmElevationCalculationView : UserControl
    {
        public ConfigureDtmElevationCalculationView()
        {
            InitializeComponent();
        }
    }
}
