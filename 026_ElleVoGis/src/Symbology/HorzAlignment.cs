/*
 * Lists the horizontal alignment choices: left, center or right.
 */
namespace ElleVo.Gis.Symbology
{
    public enum HorzAlignment
    {
        Left,
        Center,
        Right
    }
}
