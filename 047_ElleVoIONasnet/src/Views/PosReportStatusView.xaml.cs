/*
 * Code-behind for the POS report status view; it loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Nasnet.Views
{
    public partial class PosReportStatusView : UserControl
    {
        public PosReportStatusView()
        {
            InitializeComponent();
        }
    }
}
