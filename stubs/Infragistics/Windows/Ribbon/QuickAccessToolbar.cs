// Stand-in for Infragistics WPF (Ribbon): QuickAccessToolbar, a plain WPF items control.
namespace Infragistics.Windows.Ribbon
{
    public class QuickAccessToolbar : System.Windows.Controls.ItemsControl
    {
    }
}
