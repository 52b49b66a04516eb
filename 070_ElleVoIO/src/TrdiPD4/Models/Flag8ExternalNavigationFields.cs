/*
 * Names seven external-navigation fields, Flag first, valued 0 to 6 in order.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag8ExternalNavigationFields
    {
        Flag,
        Latitude,
        Longitude,
        Speed,
        Course,
        EastWestVelocity,
        NorthSouthVelocity,
    }
}
