using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class PortStatusView : UserControl
    {
        public PortStatusView()
        {
            InitializeComponent();
        }
    }
}
