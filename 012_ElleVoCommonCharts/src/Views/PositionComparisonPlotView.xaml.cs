/*
 * Code-behind for PositionComparisonPlotView; the constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class PositionComparisonPlotView : UserControl
    {
        public PositionComparisonPlotView()
        {
            InitializeComponent();
        }
    }
}
