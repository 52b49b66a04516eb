/*
 * Code-behind for a WPF user control; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views
{
    public partial class ConfigureAngularVelocitySensorView : UserControl
    {
        public ConfigureAngularVelocitySensorView()
        {
            InitializeComponent();
        }
    }
}
