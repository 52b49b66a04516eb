using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class InsStatusPlotView : UserControl
    {
        public InsStatusPlotView()
        {
            InitializeComponent();
        }
    }
}
