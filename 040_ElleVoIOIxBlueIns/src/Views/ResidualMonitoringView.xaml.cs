using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ResidualMonitoringView : UserControl
    {
        public ResidualMonitoringView()
        {
            InitializeComponent();
        }
    }
}
