/*
 * A text block preset to show the Import symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconImport : IconTextBlock
{
    public IconImport()
        : base(IconSymbol.Import)
    {
    }
}
