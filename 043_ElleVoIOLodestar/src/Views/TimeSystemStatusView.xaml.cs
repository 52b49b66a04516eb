/*
 * Loads the time system status view markup; it holds no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class TimeSystemStatusView : UserControl
    {
        public TimeSystemStatusView()
        {
            InitializeComponent();
        }
    }
}
