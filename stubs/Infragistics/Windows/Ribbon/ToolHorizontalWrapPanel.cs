// Stand-in for Infragistics WPF (Ribbon): ToolHorizontalWrapPanel, a plain WPF panel of tools.
namespace Infragistics.Windows.Ribbon
{
    public class ToolHorizontalWrapPanel : System.Windows.Controls.WrapPanel
    {
    }
}
