/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Gis.Tiles.Wmts.Views
{
    public partial class AddWmtsView : UserControl
    {
        public AddWmtsView()
        {
            InitializeComponent();
        }
    }
}
