/*
 * Code-behind for a WPF control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.UsblCal.Reports.Views
{
    public partial class ReportConfigurationView : UserControl
    {
        public ReportConfigurationView()
        {
            InitializeComponent();
        }
    }
}
