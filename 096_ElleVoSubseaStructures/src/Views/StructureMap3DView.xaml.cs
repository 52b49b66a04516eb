/*
 * Code-behind for a WPF user control; its constructor only loads XAML.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class StructureMap3DView : UserControl
    {
        public StructureMap3DView()
        {
            InitializeComponent();
        }
    }
}
