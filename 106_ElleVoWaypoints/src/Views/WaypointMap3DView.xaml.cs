/*
 * The constructor only loads this control's layout from its markup.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointMap3DView : UserControl
    {
        public WaypointMap3DView()
        {
            InitializeComponent();
        }
    }
}
