namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes the Recevier Operation Mode
/// </summary>
public enum RecevierOperationMode : byte
{
    /// <summary>
    /// There is no member for 0. These numbers differ from MarineSTAROperationMode, where Kinematic
    /// is 0.
    /// </summary>
    Static = 1,
    Kinematic = 2,
}
