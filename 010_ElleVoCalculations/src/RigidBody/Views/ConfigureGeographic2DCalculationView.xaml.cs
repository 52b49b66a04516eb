/*
 * Code-behind for a WPF user control that only loads its XAML markup at construction.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigureGeographic2DCalculationView : UserControl
{
    public ConfigureGeographic2DCalculationView()
    {
        InitializeComponent();
    }
}
