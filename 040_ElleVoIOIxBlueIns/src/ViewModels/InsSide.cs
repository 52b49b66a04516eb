/*
 * Six sides, numbered by declaration order from Upward 0 to Back 5.
 */
namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public enum InsSide
    {
        Upward,
        Downward,
        Right,
        Left,
        Front,
        Back
    };
}
