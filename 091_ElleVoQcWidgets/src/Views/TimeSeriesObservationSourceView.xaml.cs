/*
 * Code-behind for a WPF user control whose constructor just calls InitializeComponent to build the
 * XAML tree.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class TimeSeriesObservationSourceView : UserControl
    {
        public TimeSeriesObservationSourceView()
        {
            InitializeComponent();
        }
    }
}
