/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.DataToObs.Views
{
    public partial class ObsPropertyMapView : UserControl
    {
        public ObsPropertyMapView()
        {
            InitializeComponent();
        }
    }
}
