using System.Windows;

namespace ElleVo.Common.View;

/// <summary>
/// A plain dialog window that hosts a configuration view: the caller sets Title, Content and
/// DataContext and shows it with ShowDialog. It sizes itself to its content and opens centred on
/// its owner.
/// </summary>
public class WindowView : Window
{
    public WindowView()
    {
        SizeToContent = SizeToContent.WidthAndHeight;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        ShowInTaskbar = false;
    }
}
