/*
 * The control builds its layout from markup when it is constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointsMap3DxView : UserControl
    {
        public WaypointsMap3DxView()
        {
            InitializeComponent();
        }
    }
}
