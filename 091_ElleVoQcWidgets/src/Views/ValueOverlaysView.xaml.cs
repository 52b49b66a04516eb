/*
 * WPF user control code-behind; construction only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class ValueOverlaysView : UserControl
    {
        public ValueOverlaysView()
        {
            InitializeComponent();
        }
    }
}
