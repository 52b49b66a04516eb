/*
 * A text block preset to show the Graph2 symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconGraph2 : IconTextBlock
{
    public IconGraph2()
        : base(IconSymbol.Graph2)
    {
    }
}
