/*
 * Code-behind for a WPF user control that only loads its XAML at construction time.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class ConfigureRigidBodySaveableView : UserControl
{
    public ConfigureRigidBodySaveableView()
    {
        InitializeComponent();
    }
}
