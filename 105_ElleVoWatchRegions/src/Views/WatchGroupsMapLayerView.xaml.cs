/*
 * A user control; the constructor loads the layout declared in its paired XAML.
 */
using System.Windows.Controls;

namespace ElleVo.WatchRegions.Views
{
    public partial class WatchGroupsMapLayerView : UserControl
    {
        public WatchGroupsMapLayerView()
        {
            InitializeComponent();
        }
    }
}
