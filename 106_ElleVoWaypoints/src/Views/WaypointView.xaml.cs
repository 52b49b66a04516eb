/*
 * The control's content comes entirely from XAML, loaded in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointView : UserControl
    {
        public WaypointView()
        {
            InitializeComponent();
        }
    }
}
