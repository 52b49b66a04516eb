// Stand-in for Infragistics WPF (Ribbon): QatPlaceholderToolType, what a quick access toolbar entry stands for.
namespace Infragistics.Windows.Ribbon
{
    public enum QatPlaceholderToolType
    {
        Tool,
        RibbonGroup
    }
}
