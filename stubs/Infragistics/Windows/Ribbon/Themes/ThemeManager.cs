// Stand-in for Infragistics WPF (Themes): ThemeManager, the theme applied to the whole application; kept, not applied.
namespace Infragistics.Themes
{
    public static class ThemeManager
    {
        public static ThemeBase ApplicationTheme { get; set; }
    }
}
