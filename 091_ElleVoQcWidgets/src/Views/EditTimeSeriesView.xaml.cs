/*
 * Code-behind for a WPF user control; its constructor builds the XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class EditTimeSeriesView : UserControl
    {
        public EditTimeSeriesView()
        {
            InitializeComponent();
        }
    }
}
