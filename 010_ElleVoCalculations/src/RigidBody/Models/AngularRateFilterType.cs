/*
 * Selects which filter type is applied to angular rate values.
 */
namespace ElleVo.Calculations.RigidBody.Models
{
    public enum AngularRateFilterType
    {
        Sma,
        Ema,
        Mma,
        Fm
    }
}
