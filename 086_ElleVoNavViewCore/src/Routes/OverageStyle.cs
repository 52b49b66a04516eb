/*
 * Half (0) or Full (1) overage style.
 */
namespace ElleVo.NavViewCore.Routes
{
    public enum OverageStyle
    {
        Half,
        Full
    }
}
