/*
 * A text block preset to show the TranslateRotate symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconTranslateRotate : IconTextBlock
{
    public IconTranslateRotate()
        : base(IconSymbol.TranslateRotate)
    {
    }
}
