/*
 * WPF user control; the constructor runs InitializeComponent, which builds the content from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Tiles3D.Views
{
    public partial class TilesMap3dxCollectionView : UserControl
    {
        public TilesMap3dxCollectionView()
        {
            InitializeComponent();
        }
    }
}
