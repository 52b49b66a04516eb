using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class VelocityResidualMonitoringView : UserControl
    {
        public VelocityResidualMonitoringView()
        {
            InitializeComponent();
        }
    }
}
