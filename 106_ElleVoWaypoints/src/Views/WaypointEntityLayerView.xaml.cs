/*
 * A user control that gets its whole visual tree from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointEntityLayerView : UserControl
    {
        public WaypointEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
