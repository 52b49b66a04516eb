/*
 * A user control; InitializeComponent instantiates everything its XAML file declares.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class WaypointsMapCollectionView : UserControl
    {
        public WaypointsMapCollectionView()
        {
            InitializeComponent();
        }
    }
}
