/*
 * Loads the markup of the nav system SVS aiding view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class NavSystemSvsAidingView : UserControl
    {
        public NavSystemSvsAidingView()
        {
            InitializeComponent();
        }
    }
}
