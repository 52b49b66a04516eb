/*
 * WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Simulation.Views
{
    public partial class SimulatedForceView : UserControl
    {
        public SimulatedForceView()
        {
            InitializeComponent();
        }
    }
}
