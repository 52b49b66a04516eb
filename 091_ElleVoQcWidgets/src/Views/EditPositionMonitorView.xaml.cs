/*
 * WPF user control code-behind; construction only loads the layout declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class EditPositionMonitorView : UserControl
    {
        public EditPositionMonitorView()
        {
            InitializeComponent();
        }
    }
}
