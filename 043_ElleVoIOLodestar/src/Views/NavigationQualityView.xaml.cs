/*
 * Loads the navigation quality view markup; it holds no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class NavigationQualityView : UserControl
    {
        public NavigationQualityView()
        {
            InitializeComponent();
        }
    }
}
