/*
 * Lists the dash patterns a line style can choose, from solid to dash-dot-dot.
 */
namespace ElleVo.Gis.Symbology
{
    enum DashStyleOption { Solid, None, Dash, Dot, DashDot, DashDotDot }
}
