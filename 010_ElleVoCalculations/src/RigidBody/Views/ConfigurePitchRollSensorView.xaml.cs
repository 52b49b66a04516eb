/*
 * WPF user control code-behind; the constructor does nothing but call InitializeComponent on its
 * markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigurePitchRollSensorView : UserControl
{
    public ConfigurePitchRollSensorView()
    {
        InitializeComponent();
    }
}
