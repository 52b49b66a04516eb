/*
 * WPF user control code-behind; the constructor only loads the control's XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class Configure3DObjectView : UserControl
    {
        public Configure3DObjectView()
        {
            InitializeComponent();
        }
    }
}
