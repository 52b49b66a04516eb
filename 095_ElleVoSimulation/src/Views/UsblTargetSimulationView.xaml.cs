/*
 * WPF user control; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Simulation.Views
{
    public partial class UsblTargetSimulationView : UserControl
    {
        public UsblTargetSimulationView()
        {
            InitializeComponent();
        }
    }
}
