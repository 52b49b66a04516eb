/*
 * User control code-behind whose construction creates its XAML-declared elements.
 */
using System.Windows.Controls;

namespace ElleVo.Maps3D.Tools.Views
{
    public partial class ContextMenuView : UserControl
    {
        public ContextMenuView()
        {
            InitializeComponent();
        }
    }
}
