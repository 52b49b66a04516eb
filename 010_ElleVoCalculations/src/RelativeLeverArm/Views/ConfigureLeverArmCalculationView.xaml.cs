/*
 * WPF user control whose constructor loads the markup defined in its XAML file.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RelativeLeverArm.Views;

public partial class ConfigureLeverArmCalculationView : UserControl
{
    public ConfigureLeverArmCalculationView()
    {
        InitializeComponent();
    }
}
