/*
 * WPF user control code-behind whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Simulation.Views
{
    public partial class SimulatedTotalStationView : UserControl
    {
        public SimulatedTotalStationView()
        {
            InitializeComponent();
        }
    }
}
