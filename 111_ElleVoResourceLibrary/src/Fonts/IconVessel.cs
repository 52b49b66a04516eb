/*
 * A text block preset to show the Vessel symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconVessel : IconTextBlock
{
    public IconVessel()
        : base(IconSymbol.Vessel)
    {
    }
}
