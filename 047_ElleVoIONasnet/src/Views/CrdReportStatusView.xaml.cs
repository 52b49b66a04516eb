/*
 * Code-behind for the CRD report status view; it loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Nasnet.Views
{
    public partial class CrdReportStatusView : UserControl
    {
        public CrdReportStatusView()
        {
            InitializeComponent();
        }
    }
}
