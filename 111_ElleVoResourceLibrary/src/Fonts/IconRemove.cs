/*
 * A text block preset to show the Remove symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconRemove : IconTextBlock
{
    public IconRemove()
        : base(IconSymbol.Remove)
    {
    }
}
