/*
 * Code-behind whose only work is loading the TimeSeriesDataView XAML in InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class TimeSeriesDataView : UserControl
    {
        public TimeSeriesDataView()
        {
            InitializeComponent();
        }
    }
}
