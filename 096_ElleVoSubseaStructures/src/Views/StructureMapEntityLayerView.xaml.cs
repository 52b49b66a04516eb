/*
 * Code-behind for a WPF user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class StructureMapEntityLayerView : UserControl
    {
        public StructureMapEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
