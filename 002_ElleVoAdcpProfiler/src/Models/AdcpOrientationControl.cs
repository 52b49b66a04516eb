/*
 * Three orientation settings; FromMessage is zero, so it is the default.
 */
namespace ElleVo.AdcpProfiler.Models
{
    internal enum AdcpOrientationControl
    {
        FromMessage,
        Up,
        Down
    }
}
