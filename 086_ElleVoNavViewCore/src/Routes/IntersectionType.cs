/*
 * None plus three intersection kinds TIP, PFIP and NFIP, valued 0 to 3.
 */
namespace ElleVo.NavViewCore.Routes
{
    public enum IntersectionType
    {
        None,
        TIP,
        PFIP,
        NFIP
    }
}
