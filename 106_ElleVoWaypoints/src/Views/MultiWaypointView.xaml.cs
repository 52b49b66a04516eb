/*
 * A control whose constructor creates the markup-defined layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class MultiWaypointView : UserControl
    {
        public MultiWaypointView()
        {
            InitializeComponent();
        }
    }
}
