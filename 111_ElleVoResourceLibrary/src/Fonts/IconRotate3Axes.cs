/*
 * A text block preset to show the Rotate3Axes symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconRotate3Axes : IconTextBlock
{
    public IconRotate3Axes()
        : base(IconSymbol.Rotate3Axes)
    {
    }
}
