/*
 * Lists the vertical alignment choices: bottom, center or top.
 */
namespace ElleVo.Gis.Symbology
{
    public enum VertAlignment
    {
        Bottom,
        Center,
        Top
    }
}
