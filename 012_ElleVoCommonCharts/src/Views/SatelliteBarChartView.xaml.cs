/*
 * Code-behind whose constructor only loads the SatelliteBarChartView markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class SatelliteBarChartView : UserControl
    {
        public SatelliteBarChartView()
        {
            InitializeComponent();
        }
    }
}
