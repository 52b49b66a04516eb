/*
 * A XAML-backed user control with no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointMap3DxView : UserControl
    {
        public WaypointMap3DxView()
        {
            InitializeComponent();
        }
    }
}
