/*
 * A text block preset to show the Map symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconMap : IconTextBlock
{
    public IconMap()
        : base(IconSymbol.Map)
    {
    }
}
