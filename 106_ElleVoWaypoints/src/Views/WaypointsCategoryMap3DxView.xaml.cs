/*
 * A user control whose constructor parses and attaches its declared XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointsCategoryMap3DxView : UserControl
    {
        public WaypointsCategoryMap3DxView()
        {
            InitializeComponent();
        }
    }
}
