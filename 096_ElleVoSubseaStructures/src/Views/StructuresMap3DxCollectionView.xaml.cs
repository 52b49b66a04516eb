/*
 * Code-behind for a WPF user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.SubseaStructures.Views
{
    public partial class StructuresMap3DxCollectionView : UserControl
    {
        public StructuresMap3DxCollectionView()
        {
            InitializeComponent();
        }
    }
}
