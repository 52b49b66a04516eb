/*
 * Code-behind whose only work is loading the PemsTargetChartView XAML in InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class PemsTargetChartView : UserControl
    {
        public PemsTargetChartView()
        {
            InitializeComponent();
        }
    }
}
