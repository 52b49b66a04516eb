/*
 * WPF user control code-behind; its constructor does nothing beyond calling InitializeComponent to
 * build the markup-declared layout.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteMotion.Views
{
    public partial class ConfigureAngularAccelerationCalculationView : UserControl
    {
        public ConfigureAngularAccelerationCalculationView()
        {
            InitializeComponent();
        }
    }
}
