/*
 * Two bin control modes; SizeBased is zero, so it is the default.
 */
namespace ElleVo.AdcpProfiler.Models
{
    internal enum BinControlMode
    {
        SizeBased,
        SetNumber
    }
}
