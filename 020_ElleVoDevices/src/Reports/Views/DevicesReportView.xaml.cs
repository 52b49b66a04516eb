/*
 * Code-behind of DevicesReportView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Devices.Reports.Views
{
    public partial class DevicesReportView : UserControl
    {
        public DevicesReportView()
        {
            InitializeComponent();
        }
    }
}
