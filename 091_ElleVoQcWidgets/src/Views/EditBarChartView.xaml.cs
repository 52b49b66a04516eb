/*
 * Code-behind whose constructor only builds this control's XAML-declared element tree.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class EditBarChartView : UserControl
    {
        public EditBarChartView()
        {
            InitializeComponent();
        }
    }
}
