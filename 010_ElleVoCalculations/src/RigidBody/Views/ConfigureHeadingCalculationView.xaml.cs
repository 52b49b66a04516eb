/*
 * Code-behind for a WPF user control; its constructor only calls InitializeComponent on the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigureHeadingCalculationView : UserControl
{
    public ConfigureHeadingCalculationView()
    {
        InitializeComponent();
    }
}
