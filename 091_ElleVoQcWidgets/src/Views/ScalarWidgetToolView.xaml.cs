/*
 * WPF user control code-behind; the constructor only builds the markup-declared layout.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class ScalarWidgetToolView : UserControl
    {
        public ScalarWidgetToolView()
        {
            InitializeComponent();
        }
    }
}
