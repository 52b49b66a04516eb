/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Gis.Wms.Views
{
    public partial class WmsLayerView : UserControl
    {
        public WmsLayerView()
        {
            InitializeComponent();
        }
    }
}
