/*
 * Code-behind for a chart view whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;
using ElleVo.Common.Charts.ViewModels;
using Infragistics.Controls.Charts;

namespace ElleVo.Common.Charts.Views {
    /// <summary>
    /// Interaction logic for FinancialAverageChartView.xaml
    /// </summary>
    public partial class FinancialAverageChartView {
        public FinancialAverageChartView() {
            InitializeComponent();
        }
    }
}
