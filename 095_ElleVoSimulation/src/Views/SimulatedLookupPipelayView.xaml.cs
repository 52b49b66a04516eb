/*
 * Code-behind for a WPF user control; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Simulation.Views
{
    public partial class SimulatedLookupPipelayView : UserControl
    {
        public SimulatedLookupPipelayView()
        {
            InitializeComponent();
        }
    }
}
