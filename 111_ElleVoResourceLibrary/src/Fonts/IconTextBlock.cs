using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleVo.ResourceLibrary.Fonts;

/// <summary>
/// A text block showing the glyph of an <see cref="IconSymbol"/> in the icon font.
/// </summary>
public class IconTextBlock : TextBlock
{
    /// <summary>
    /// The icon font. The font file is not shipped with the library, so the family falls back to
    /// the system's symbol font.
    /// </summary>
    public static readonly FontFamily IconFontFamily = new FontFamily("Segoe UI Symbol");

    public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(
        nameof(Symbol),
        typeof(IconSymbol),
        typeof(IconTextBlock),
        new PropertyMetadata(default(IconSymbol), OnSymbolChanged));

    public IconTextBlock()
    {
        FontFamily = IconFontFamily;
        // The default value raises no change callback, so the first glyph is set here.
        Text = Symbol.ToGlyph().ToString();
    }

    public IconTextBlock(IconSymbol symbol)
        : this()
    {
        Symbol = symbol;
    }

    public IconSymbol Symbol
    {
        get => (IconSymbol)GetValue(SymbolProperty);
        set => SetValue(SymbolProperty, value);
    }

    /// <summary>
    /// A new text block showing the symbol.
    /// </summary>
    public static IconTextBlock GetIconTextBlock(IconSymbol symbol)
    {
        return new IconTextBlock(symbol);
    }

    /// <summary>
    /// The glyph drawn as an image, in this block's font, size and foreground.
    /// </summary>
    public ImageSource GetImageSource()
    {
        return new ImageFromFont(this).GetImageSource();
    }

    private static void OnSymbolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((IconTextBlock)d).Text = ((IconSymbol)e.NewValue).ToGlyph().ToString();
    }
}
