using MFORMATSLib;

namespace ElleVo.Video
{
    /// <summary>
    /// Interface for classes that contain a MFPreview object
    /// and can apply additional features to a preview. 
    /// 
    /// The preview object renders video within a given controler.
    /// This interface is used to allow region of interest and
    /// other features to be rendered on the preview without
    /// recording them to the native video.
    /// 
    /// </summary>
    internal interface IPreview
    {
        /// <summary>
        /// Called per frame to refresh the preview with overlays that are not recorded.
        /// </summary>
        void FrameUpdated(MFFrame e);
        MFPreviewClass Preview { get; }
    }
}
