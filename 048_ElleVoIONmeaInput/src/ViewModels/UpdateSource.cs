/*
 * Defines three named values matching the NMEA sentence identifiers GGA, GLL and RMC.
 */
namespace ElleVo.IO.NmeaInput.ViewModels
{
    public enum UpdateSource
    {
        GGA,
        GLL,
        RMC
    }
}
