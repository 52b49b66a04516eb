using System.Windows.Media;

namespace ElleVo.ResourceLibrary.Fonts;

public static class IconSymbolExtensions
{
    /// <summary>
    /// First character of the icon font's glyphs, the start of the Unicode private use area.
    /// </summary>
    private const int FirstGlyph = 0xE000;

    /// <summary>
    /// The character of the symbol's glyph in the icon font.
    /// </summary>
    public static char ToGlyph(this IconSymbol symbol)
    {
        return (char)(FirstGlyph + (int)symbol);
    }

    /// <summary>
    /// A new element showing the symbol, e.g. for a menu or explorer item's UI symbol.
    /// </summary>
    public static Visual ToVisual(this IconSymbol symbol)
    {
        return IconTextBlock.GetIconTextBlock(symbol);
    }
}
