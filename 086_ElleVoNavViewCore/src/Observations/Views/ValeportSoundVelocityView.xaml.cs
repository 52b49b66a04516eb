/*
 * WPF code-behind for ValeportSoundVelocityView; the constructor only loads its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class ValeportSoundVelocityView : UserControl
{
    public ValeportSoundVelocityView()
    {
        InitializeComponent();
    }
}
