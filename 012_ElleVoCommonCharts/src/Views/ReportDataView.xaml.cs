/*
 * Code-behind that only loads the ReportDataView XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class ReportDataView : UserControl
    {
        public ReportDataView()
        {
            InitializeComponent();
        }
    }
}
