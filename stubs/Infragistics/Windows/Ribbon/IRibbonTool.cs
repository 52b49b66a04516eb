// Stand-in for Infragistics WPF (Ribbon): IRibbonTool, the marker of the tools a ribbon hosts.
namespace Infragistics.Windows.Ribbon
{
    public interface IRibbonTool
    {
    }
}
