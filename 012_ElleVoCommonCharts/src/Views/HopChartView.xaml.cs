/*
 * Code-behind that only loads the HopChartView markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class HopChartView : UserControl
    {
        public HopChartView()
        {
            InitializeComponent();
        }
    }
}
