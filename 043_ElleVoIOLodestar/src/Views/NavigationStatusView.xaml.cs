/*
 * Loads the navigation status view markup; it holds no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class NavigationStatusView : UserControl
    {
        public NavigationStatusView()
        {
            InitializeComponent();
        }
    }
}
