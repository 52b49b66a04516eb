/*
 * None or one of the length unit names m, ft and usft, valued 0 to 3.
 */
namespace ElleVo.NavViewCore.Routes
{
    public enum ExportRadiusOption
    {
        None,
        m,
        ft,
        usft
    }
}
