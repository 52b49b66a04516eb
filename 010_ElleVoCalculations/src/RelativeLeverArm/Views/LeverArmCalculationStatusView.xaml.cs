/*
 * WPF user control with no logic beyond loading its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RelativeLeverArm.Views;

public partial class LeverArmCalculationStatusView : UserControl
{
    public LeverArmCalculationStatusView()
    {
        InitializeComponent();
    }
}
