/*
 * Code-behind that only builds PemsChartView from its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class PemsChartView : UserControl
    {
        public PemsChartView()
        {
            InitializeComponent();
        }
    }
}
