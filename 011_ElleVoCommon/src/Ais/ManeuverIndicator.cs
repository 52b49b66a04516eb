/*
 * Three maneuver states, where zero means the indicator is not available.
 */
namespace ElleVo.Common.Ais
{
    public enum ManeuverIndicator
    {
        NotAvailable = 0,
        NoSpecialManeuver = 1,
        SpecialManeuver = 2
    }
}
