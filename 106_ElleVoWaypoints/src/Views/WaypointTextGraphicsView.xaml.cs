/*
 * A user control; InitializeComponent builds the elements described in its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointTextGraphicsView : UserControl
    {
        public WaypointTextGraphicsView()
        {
            InitializeComponent();
        }
    }
}
