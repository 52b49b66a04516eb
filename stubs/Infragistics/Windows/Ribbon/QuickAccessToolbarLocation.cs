// Stand-in for Infragistics WPF (Ribbon): QuickAccessToolbarLocation, above or below the ribbon.
namespace Infragistics.Windows.Ribbon
{
    public enum QuickAccessToolbarLocation
    {
        AboveRibbon,
        BelowRibbon
    }
}
