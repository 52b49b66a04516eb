/*
 * Code-behind for a WPF user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.Simulation.Views
{
    public partial class SimulatedGeographic2DRouteFollowView : UserControl
    {
        public SimulatedGeographic2DRouteFollowView()
        {
            InitializeComponent();
        }
    }
}
