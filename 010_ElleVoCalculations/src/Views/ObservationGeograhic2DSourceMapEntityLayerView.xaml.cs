/*
 * Code-behind for a WPF user control; its constructor only loads the XAML markup via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class ObservationGeograhic2DSourceMapEntityLayerView : UserControl
    {
        public ObservationGeograhic2DSourceMapEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
