/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Gis.Tiles.Views
{
    public partial class AddTileMapView : UserControl
    {
        public AddTileMapView()
        {
            InitializeComponent();
        }
    }
}
