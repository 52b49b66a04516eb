/*
 * The constructor loads this control's visual tree from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views;

public partial class WaypointsMap3DView : UserControl
{
    public WaypointsMap3DView()
    {
        InitializeComponent();
    }
}
