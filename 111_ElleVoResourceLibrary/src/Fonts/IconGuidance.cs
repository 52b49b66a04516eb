/*
 * A text block preset to show the Guidance symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconGuidance : IconTextBlock
{
    public IconGuidance()
        : base(IconSymbol.Guidance)
    {
    }
}
