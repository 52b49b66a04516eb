/*
 * A text block preset to show the RangeBearing symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconRangeBearing : IconTextBlock
{
    public IconRangeBearing()
        : base(IconSymbol.RangeBearing)
    {
    }
}
