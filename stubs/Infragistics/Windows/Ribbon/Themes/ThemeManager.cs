// Stand-in for Infragistics WPF (Themes): ThemeManager, the theme applied to the whole application; kept, not applied.
namespace Infragistics.Themes
{
    public static class ThemeManager
    {
        public static ThemeBase ApplicationTheme { get; set; }

        public static readonly System.Windows.DependencyProperty ThemeProperty =
            System.Windows.DependencyProperty.RegisterAttached("Theme", typeof(ThemeBase), typeof(ThemeManager));

        /// <summary>The theme is only recorded on the element: the stand-in draws no themes.</summary>
        public static void SetTheme(System.Windows.DependencyObject element, ThemeBase theme)
        {
            element.SetValue(ThemeProperty, theme);
        }
    }
}
