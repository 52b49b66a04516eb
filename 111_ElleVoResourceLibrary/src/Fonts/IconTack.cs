/*
 * A text block preset to show the Tack symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconTack : IconTextBlock
{
    public IconTack()
        : base(IconSymbol.Tack)
    {
    }
}
