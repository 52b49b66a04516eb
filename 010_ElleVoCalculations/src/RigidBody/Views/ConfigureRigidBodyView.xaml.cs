/*
 * WPF user control code-behind; the constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views
{
    public partial class ConfigureRigidBodyView : UserControl
    {
        public ConfigureRigidBodyView()
        {
            InitializeComponent();
        }
    }
}
