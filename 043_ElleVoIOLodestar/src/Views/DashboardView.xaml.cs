/*
 * Loads the dashboard markup through InitializeComponent and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
