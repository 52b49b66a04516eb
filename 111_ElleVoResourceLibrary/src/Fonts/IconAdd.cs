/*
 * A text block preset to show the Add symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconAdd : IconTextBlock
{
    public IconAdd()
        : base(IconSymbol.Add)
    {
    }
}
