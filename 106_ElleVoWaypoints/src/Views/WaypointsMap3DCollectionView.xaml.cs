/*
 * A XAML user control; the constructor creates its declared elements.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views;

public partial class WaypointsMap3DCollectionView : UserControl
{
    public WaypointsMap3DCollectionView()
    {
        InitializeComponent();
    }
}
