// Stand-in for Infragistics WPF (Ribbon): ToolVerticalWrapPanel, a plain WPF panel of tools.
namespace Infragistics.Windows.Ribbon
{
    public class ToolVerticalWrapPanel : System.Windows.Controls.WrapPanel
    {
    }
}
