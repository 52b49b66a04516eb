/*
 * WPF user control code-behind whose constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.RigidBody.Views;

public partial class RigidBodyStatusView : UserControl
{
    public RigidBodyStatusView()
    {
        InitializeComponent();
    }
}
