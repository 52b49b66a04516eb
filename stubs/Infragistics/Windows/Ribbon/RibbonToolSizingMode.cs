// Stand-in for Infragistics WPF (Ribbon): RibbonToolSizingMode, the sizes a tool can take in a ribbon group.
namespace Infragistics.Windows.Ribbon
{
    public enum RibbonToolSizingMode
    {
        ImageOnly,
        ImageAndTextNormal,
        ImageAndTextLarge
    }
}
