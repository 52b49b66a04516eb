/*
 * WPF user control code-behind; construction loads the XAML markup through InitializeComponent and
 * nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigureGeographic2DSensorView : UserControl
{
    public ConfigureGeographic2DSensorView()
    {
        InitializeComponent();
    }
}
