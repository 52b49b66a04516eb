/*
 * A user control with no code beyond loading its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointsMap3DxCollectionView : UserControl
    {
        public WaypointsMap3DxCollectionView()
        {
            InitializeComponent();
        }
    }
}
