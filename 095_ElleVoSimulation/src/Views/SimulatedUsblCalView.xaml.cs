/*
 * Code-behind for a WPF user control; its constructor only loads XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Simulation.Views
{
    public partial class SimulatedUsblCalView : UserControl
    {
        public SimulatedUsblCalView()
        {
            InitializeComponent();
        }
    }
}
