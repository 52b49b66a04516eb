/*
 * A text block preset to show the RelativeElevation symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconRelativeElevation : IconTextBlock
{
    public IconRelativeElevation()
        : base(IconSymbol.RelativeElevation)
    {
    }
}
