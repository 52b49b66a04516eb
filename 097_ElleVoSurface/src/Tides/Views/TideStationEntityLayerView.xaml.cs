/*
 * WPF user control; the constructor builds its XAML-declared content via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.Tides.Views
{
    public partial class TideStationEntityLayerView : UserControl
    {
        public TideStationEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
