namespace ElleVo.ResourceLibrary.fa;

public static class FontAwesomeIconExtensions
{
    /// <summary>
    /// Character of the glyph of the first icon after <see cref="FontAwesomeIcon.None"/>.
    /// </summary>
    private const int FirstGlyph = 0xF000;

    /// <summary>
    /// The text that shows the icon in the FontAwesome font: its glyph, or an empty string for
    /// <see cref="FontAwesomeIcon.None"/>.
    /// </summary>
    public static string ToGlyph(this FontAwesomeIcon icon)
    {
        return icon == FontAwesomeIcon.None ? string.Empty : ((char)(FirstGlyph + (int)icon - 1)).ToString();
    }
}
