/*
 * Code-behind for a WPF user control; its constructor just calls InitializeComponent on the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigureTrackMadeGoodCalculationView : UserControl
{
    public ConfigureTrackMadeGoodCalculationView()
    {
        InitializeComponent();
    }
}
