/*
 * WPF user control that loads its XAML-declared content in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.Tiles3D.Views
{
    public partial class TileSetsMap3DxView : UserControl
    {
        public TileSetsMap3DxView()
        {
            InitializeComponent();
        }
    }
}
