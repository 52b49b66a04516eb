/*
 * WPF user control; its constructor only loads the XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Tiles3D.Views
{
    public partial class TileSetView : UserControl
    {
        public TileSetView()
        {
            InitializeComponent();
        }
    }
}
