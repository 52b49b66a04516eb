/*
 * A user control whose visual tree is created by InitializeComponent from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.WatchRegions.Views
{
    public partial class WatchObjectConfigView : UserControl
    {
        public WatchObjectConfigView()
        {
            InitializeComponent();
        }
    }
}
