// Stand-in for Infragistics WPF (Themes): ThemeBase, a theme; the stand-in applies no styles.
namespace Infragistics.Themes
{
    public abstract class ThemeBase
    {
        public bool StyleMicrosoftControls { get; set; }
    }
}
