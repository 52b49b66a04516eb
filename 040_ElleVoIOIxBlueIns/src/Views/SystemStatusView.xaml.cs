using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class SystemStatusView : UserControl
    {
        public SystemStatusView()
        {
            InitializeComponent();
        }
    }
}
