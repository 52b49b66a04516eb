namespace ElleVo.IO.CdlGyro.Models
{
    /// <summary>
    /// The MiniPos3 system mode byte (offset 4), kept as its raw value.
    /// </summary>
    public enum SystemMode : byte
    {
    }

    /// <summary>
    /// The MiniPos3 navigation monitor byte (offset 5), kept as its raw value.
    /// </summary>
    public enum NavigationMonitor : byte
    {
    }
}
