using MFORMATSLib;

namespace ElleVo.Video
{
    /// <summary>
    /// Interface used by the Player to access a
    /// currently active Media Foundation media source.
    /// Can use FileProcessor object as the underlying
    /// source, or an IP Camera, or a video capture device.
    /// </summary>
    public interface IPlaybackWrapper
    {
        /// <summary>
        /// Returns the live source that the player pulls frames from. Stop releases it.
        /// </summary>
        IMFSource Start();
        void Stop();

        string Name { get; }

        int FrameHeight { get; }

        int FrameWidth { get; }
    }
}
