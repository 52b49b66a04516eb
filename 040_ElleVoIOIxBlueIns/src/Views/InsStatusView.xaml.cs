using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class InsStatusView : UserControl
    {
        public InsStatusView()
        {
            InitializeComponent();
        }
    }
}
