namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes MarineSTAR Operation Mode
/// </summary>
public enum MarineSTAROperationMode : byte
{
    /// <summary>
    /// Single byte value. A value of 2 means MarineSTAR is not ready, rather than naming a motion
    /// mode.
    /// </summary>
    Kinematic = 0,
    Static = 1,
    MarineSTARNotReady = 2,
}
