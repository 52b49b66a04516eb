/*
 * Two sensor facings, DownFacing (0, the default) and UpFacing (1).
 */
namespace ElleVo.NavViewCore.Observations
{
    public enum Orientation
    {
        DownFacing,
        UpFacing
    }
}
