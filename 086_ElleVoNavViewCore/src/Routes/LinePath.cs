/*
 * Path kinds between points: geodesic (0) or rhumb line (1).
 */
namespace ElleVo.NavViewCore.Routes
{
    public enum LinePath
    {
        Geodesic = 0,
        RhumbLine = 1
    }
}
