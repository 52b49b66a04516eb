/*
 * A text block preset to show the Usbl symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconUsbl : IconTextBlock
{
    public IconUsbl()
        : base(IconSymbol.Usbl)
    {
    }
}
