/*
 * A user control whose content is created from XAML at construction.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointsView : UserControl
    {
        public WaypointsView()
        {
            InitializeComponent();
        }
    }
}
