/*
 * WPF user control code-behind whose only work is loading its XAML markup when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigureLinearVelocitySensorView : UserControl
{
    public ConfigureLinearVelocitySensorView()
    {
        InitializeComponent();
    }
}
