/*
 * WPF user control whose content comes from its XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.TimeSync.Views;

public partial class UtcTimeSyncConfigView : UserControl
{
    public UtcTimeSyncConfigView()
    {
        InitializeComponent();
    }
}
