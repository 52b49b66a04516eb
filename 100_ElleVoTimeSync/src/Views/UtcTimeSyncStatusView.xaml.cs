/*
 * WPF user control that builds its XAML-defined content when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.TimeSync.Views;

public partial class UtcTimeSyncStatusView : UserControl
{
    public UtcTimeSyncStatusView()
    {
        InitializeComponent();
    }
}
