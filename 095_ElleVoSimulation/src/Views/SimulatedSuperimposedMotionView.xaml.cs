/*
 * WPF user control code-behind; the constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Simulation.Views
{
    public partial class SimulatedSuperimposedMotionView : UserControl
    {
        public SimulatedSuperimposedMotionView()
        {
            InitializeComponent();
        }
    }
}
