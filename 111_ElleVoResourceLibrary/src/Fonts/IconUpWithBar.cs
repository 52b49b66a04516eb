/*
 * A text block preset to show the UpWithBar symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconUpWithBar : IconTextBlock
{
    public IconUpWithBar()
        : base(IconSymbol.UpWithBar)
    {
    }
}
