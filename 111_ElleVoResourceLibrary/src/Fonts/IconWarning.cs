/*
 * A text block preset to show the Warning symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconWarning : IconTextBlock
{
    public IconWarning()
        : base(IconSymbol.Warning)
    {
    }
}
