namespace ElleVo.Video
{
    /// <summary>
    /// Interface for controlling video file playback
    /// 
    /// note that SyncPlayer class also use these properties, but IFileProcessor
    /// is public, unlike SyncPlayer class
    /// </summary>
    public interface IFileProcessor
    {
        bool IsReverse { get; set; }

        double SpeedMultiplier { get; set; }

        bool IsPaused { get; set; }

        /// <summary>
        /// Step latches a pause after one frame.
        /// </summary>
        bool Step { get; set; }

        bool Loop { get; set; }
    }
}
