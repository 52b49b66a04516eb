/*
 * WPF user control; the constructor loads its XAML-declared content through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.TimeSync.Views;

public partial class TimeSyncConfigView : UserControl
{
    public TimeSyncConfigView()
    {
        InitializeComponent();
    }
}
