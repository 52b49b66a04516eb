namespace ElleVo.TimeSync;

/// <summary>
/// Bit flags for optional view features; ShowRecordFile is bit 0.
/// </summary>
[Flags]
public enum TimeSyncViewOptions
{
    None = 0,
    ShowRecordFile = 1<<0,
}
