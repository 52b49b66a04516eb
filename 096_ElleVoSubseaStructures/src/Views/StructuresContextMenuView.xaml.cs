/*
 * Code-behind for a WPF user control; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class StructuresContextMenuView : UserControl
    {
        public StructuresContextMenuView()
        {
            InitializeComponent();
        }
    }
}
