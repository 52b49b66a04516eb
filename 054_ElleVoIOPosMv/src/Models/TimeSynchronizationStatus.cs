namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes Time Synchronization Status
/// </summary>
public enum TimeSynchronizationStatus : byte
{
    /// <summary>
    /// UsingOldOffset is 3, after FullySynchronized, so the values are not ordered by quality.
    /// </summary>
    NotSynchronized = 0,
    Synchronizing = 1,
    FullySynchronized = 2,
    UsingOldOffset = 3,
}
