/*
 * Code-behind for a WPF user control; construction just loads the XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigureLinearVelocityCalculationView : UserControl
{
    public ConfigureLinearVelocityCalculationView()
    {
        InitializeComponent();
    }
}
