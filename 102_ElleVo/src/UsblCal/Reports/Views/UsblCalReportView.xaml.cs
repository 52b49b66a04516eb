/*
 * Code-behind for a WPF control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.UsblCal.Reports.Views
{
    public partial class UsblCalReportView : UserControl
    {
        public UsblCalReportView()
        {
            InitializeComponent();
        }
    }
}
