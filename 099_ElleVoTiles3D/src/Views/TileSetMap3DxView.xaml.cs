/*
 * WPF user control whose content comes from its XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Tiles3D.Views
{
    public partial class TileSetMap3DxView : UserControl
    {
        public TileSetMap3DxView()
        {
            InitializeComponent();
        }
    }
}
