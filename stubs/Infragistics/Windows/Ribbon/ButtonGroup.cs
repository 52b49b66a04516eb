// Stand-in for Infragistics WPF (Ribbon): ButtonGroup, a plain WPF panel of tools.
namespace Infragistics.Windows.Ribbon
{
    public class ButtonGroup : System.Windows.Controls.WrapPanel
    {
    }
}
