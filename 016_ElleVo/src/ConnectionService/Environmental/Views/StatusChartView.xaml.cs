/*
 * User control whose constructor only loads its XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.Environmental.Views
{
    public partial class StatusChartView : UserControl
    {
        public StatusChartView()
        {
            InitializeComponent();
        }
    }
}
