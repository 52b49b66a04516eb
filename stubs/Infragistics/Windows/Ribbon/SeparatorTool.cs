// Stand-in for Infragistics WPF (Ribbon): SeparatorTool, a plain WPF separator.
namespace Infragistics.Windows.Ribbon
{
    public class SeparatorTool : System.Windows.Controls.Separator, IRibbonTool
    {
    }
}
