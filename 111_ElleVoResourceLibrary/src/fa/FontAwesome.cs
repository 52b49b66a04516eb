using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleVo.ResourceLibrary.fa;

/// <summary>
/// A text block showing a <see cref="FontAwesomeIcon"/> in the FontAwesome font, in its
/// <see cref="TextBlock.Foreground"/>.
/// </summary>
public class FontAwesome : TextBlock
{
    /// <summary>
    /// The FontAwesome font. The font file is not shipped with the library, so the family falls
    /// back to the system's symbol font.
    /// </summary>
    public static readonly FontFamily FontAwesomeFontFamily = new FontFamily("FontAwesome, Segoe UI Symbol");

    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon),
        typeof(FontAwesomeIcon),
        typeof(FontAwesome),
        new PropertyMetadata(FontAwesomeIcon.None, OnIconChanged));

    public FontAwesome()
    {
        FontFamily = FontAwesomeFontFamily;
    }

    public FontAwesomeIcon Icon
    {
        get => (FontAwesomeIcon)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((FontAwesome)d).Text = ((FontAwesomeIcon)e.NewValue).ToGlyph();
    }
}
