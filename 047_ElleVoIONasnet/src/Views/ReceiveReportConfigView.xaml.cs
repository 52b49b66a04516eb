/*
 * Code-behind for the single-report configuration view; it loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Nasnet.Views
{
    public partial class ReceiveReportConfigView : UserControl
    {
        public ReceiveReportConfigView()
        {
            InitializeComponent();
        }
    }
}
