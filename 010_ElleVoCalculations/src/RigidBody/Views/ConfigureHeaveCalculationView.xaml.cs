/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigureHeaveCalculationView : UserControl
{
    public ConfigureHeaveCalculationView()
    {
        InitializeComponent();
    }
}
