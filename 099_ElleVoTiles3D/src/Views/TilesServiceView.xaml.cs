/*
 * WPF user control whose constructor builds its XAML content via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Tiles3D.Views
{
    public partial class TilesServiceView : UserControl
    {
        public TilesServiceView()
        {
            InitializeComponent();
        }
    }
}
