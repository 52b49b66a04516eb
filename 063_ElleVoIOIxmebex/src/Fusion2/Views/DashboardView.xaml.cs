using System.Windows.Controls;

namespace ElleVo.IO.Ixmebex.Fusion2.Views
{
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
