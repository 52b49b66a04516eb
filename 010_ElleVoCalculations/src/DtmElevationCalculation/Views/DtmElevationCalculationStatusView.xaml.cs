/*
 * Code-behind that builds the DTM elevation calculation status view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.DtmElevationCalculation.Views
{
    public partial class DtmElevationCalculationStatusView : UserControl
    {
        public DtmElevationCalculationStatusView()
        {
            InitializeComponent();
        }
    }
}
