/*
 * WPF user control code-behind; the constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Simulation.Views
{
    public partial class SimulatedGeographic2DCircleView : UserControl
    {
        public SimulatedGeographic2DCircleView()
        {
            InitializeComponent();
        }
    }
}
