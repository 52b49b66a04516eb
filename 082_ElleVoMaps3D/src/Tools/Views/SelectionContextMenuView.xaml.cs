/*
 * Code-behind of a user control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Maps3D.Tools.Views
{
    public partial class SelectionContextMenuView : UserControl
    {
        public SelectionContextMenuView()
        {
            InitializeComponent();
        }
    }
}
