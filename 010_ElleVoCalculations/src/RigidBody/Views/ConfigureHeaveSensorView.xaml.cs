/*
 * WPF user control code-behind; the constructor only runs InitializeComponent on the markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigureHeaveSensorView : UserControl
{
    public ConfigureHeaveSensorView()
    {
        InitializeComponent();
    }
}
