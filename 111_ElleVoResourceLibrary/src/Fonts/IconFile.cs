/*
 * A text block preset to show the File symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconFile : IconTextBlock
{
    public IconFile()
        : base(IconSymbol.File)
    {
    }
}
