/*
 * A user control whose constructor builds its content from its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.WatchRegions.Views
{
    public partial class WatchGroupsMapCollectionView : UserControl
    {
        public WatchGroupsMapCollectionView()
        {
            InitializeComponent();
        }
    }
}
