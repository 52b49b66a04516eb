// Stand-in for Infragistics WPF (Themes): RoyalDarkTheme, the dark theme; the stand-in applies no styles.
namespace Infragistics.Themes
{
    public class RoyalDarkTheme : ThemeBase
    {
    }
}
