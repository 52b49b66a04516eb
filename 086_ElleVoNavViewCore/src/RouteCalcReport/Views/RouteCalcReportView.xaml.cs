/*
 * WPF code-behind for RouteCalcReportView; the constructor only loads its XAML-defined content and
 * nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.RouteCalcReport.Views
{
    public partial class RouteCalcReportView : UserControl
    {
        public RouteCalcReportView()
        {
            InitializeComponent();
        }
    }
}
