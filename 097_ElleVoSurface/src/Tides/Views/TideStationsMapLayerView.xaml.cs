/*
 * WPF user control; its constructor loads the layout from the paired XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.Tides.Views
{
    public partial class TideStationsMapLayerView : UserControl
    {
        public TideStationsMapLayerView()
        {
            InitializeComponent();
        }
    }
}
