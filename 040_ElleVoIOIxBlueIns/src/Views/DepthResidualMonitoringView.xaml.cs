/*
 * Code-behind for the depth residual monitoring control; it just initialises the markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class DepthResidualMonitoringView : UserControl
    {
        public DepthResidualMonitoringView()
        {
            InitializeComponent();
        }
    }
}
