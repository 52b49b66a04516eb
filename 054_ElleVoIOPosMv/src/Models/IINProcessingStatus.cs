namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes IIN Processing Status
/// </summary>
public enum IINProcessingStatus : ushort
{
    /// <summary>
    /// This is a single value, not flags. Lower numbers are finer solutions, and 7 means no
    /// solution.
    /// </summary>
    FixedNarrowLaneRTK = 0,
    FixedWideLaneRTK = 1,
    FloatRTK = 2,
    CodeDGPS = 3,
    RTCMDGPS = 4,
    AutonomousCA = 5,
    GPSNavigationSolution = 6,
    NoSolution = 7,
}
