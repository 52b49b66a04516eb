using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class InsCalculationsView : UserControl
    {
        public InsCalculationsView()
        {
            InitializeComponent();
        }
    }
}
