/*
 * A text block preset to show the Graph symbol's glyph in the icon font.
 */
namespace ElleVo.ResourceLibrary.Fonts;

public class IconGraph : IconTextBlock
{
    public IconGraph()
        : base(IconSymbol.Graph)
    {
    }
}
