/*
 * Internal choice between grid and true route distance.
 */
namespace ElleVo.Calculations.Trigger
{
    internal enum RouteDistanceType
    {
        Grid,
        True
    }
}
