/*
 * Right (0) or Left (1) side for an overage.
 */
namespace ElleVo.NavViewCore.Routes
{
    public enum OverageSide
    {
        Right,
        Left
    }
}
