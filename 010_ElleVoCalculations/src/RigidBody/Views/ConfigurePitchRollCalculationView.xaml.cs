/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigurePitchRollCalculationView : UserControl
{
    public ConfigurePitchRollCalculationView()
    {
        InitializeComponent();
    }
}
