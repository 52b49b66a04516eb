/*
 * Byte status codes run from 0 to 7 in sequence; a cast byte above 7 has no name.
 */
namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes MarineSTAR RTX Status
/// </summary>
public enum MarineSTARRTXStatus : byte
{
    Off = 0,
    TestMode1 = 1,
    TestMode2 = 2,
    SearchingMode1 = 3,
    SearchingMode2 = 4,
    TrackingInitialization = 5,
    VerifyingDataStream = 6,
    FullyTrackingSatellite = 7,
}
