/*
 * Selects which filter type is applied to track made good.
 */
namespace ElleVo.Calculations.RigidBody.Models
{
    public enum TrackMadeGoodFilterType
    {
        Sma,
        Ema,
        Mma,
        Fm
    }
}
