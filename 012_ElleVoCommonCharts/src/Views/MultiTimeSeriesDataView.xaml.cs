/*
 * Code-behind whose constructor only loads the MultiTimeSeriesDataView XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class MultiTimeSeriesDataView : UserControl
    {
        public MultiTimeSeriesDataView()
        {
            InitializeComponent();
        }
    }
}
