/*
 * Code-behind for a view that, each time its grid changes size while the data context is a
 * DisplacementViewModel, assigns its displacementChart control to
 * DisplacementViewModel.DisplacementChart.
 */
using Infragistics.Controls.Charts;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Common.Charts
{
    /// <summary>
    /// Interaction logic for DisplacementChartView.xaml
    /// </summary>
    public partial class DisplacementChartView
    {
        public DisplacementChartView()
        {
            InitializeComponent();
        }

        private void GridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is DisplacementViewModel) DisplacementViewModel.DisplacementChart = displacementChart;
        }
    }
}
