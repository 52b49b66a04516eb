/*
 * A text block preset to show the Math symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconMath : IconTextBlock
{
    public IconMath()
        : base(IconSymbol.Math)
    {
    }
}
