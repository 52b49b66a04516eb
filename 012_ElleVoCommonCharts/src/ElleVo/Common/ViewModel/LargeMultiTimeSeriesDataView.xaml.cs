/*
 * Code-behind whose constructor only loads the control's XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.ViewModel
{
    public partial class LargeMultiTimeSeriesDataView : UserControl
    {
        public LargeMultiTimeSeriesDataView()
        {
            InitializeComponent();
        }
    }
}
