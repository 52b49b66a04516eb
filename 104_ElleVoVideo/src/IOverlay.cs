using MFORMATSLib;

namespace ElleVo.Video
{
    /// <summary>
    /// Video overlay applied to frames.
    /// </summary>
    internal interface IOverlay : System.IDisposable
    {
        /// <summary>
        /// Draws onto the given frame in place.
        /// </summary>
        void ApplyOverlay(MFFrame inputFrame);
    }
}
