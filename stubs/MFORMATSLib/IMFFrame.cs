// Stand-in for MFORMATSLib: IMFFrame and MFFrame, one video frame of the SDK. No frame is ever produced by this stand-in.
namespace MFORMATSLib
{
    public interface IMFFrame
    {
        void MFClone(out MFFrame clone, eMFrameClone cloneFlags, eMFCC fccType);

        void MFAVPropsGet(out M_AV_PROPS props, out int audioSamples);

        /// <summary>Size of the video buffer in bytes and the address of its first byte.</summary>
        void MFVideoGetBytes(out int size, out long pointer);

        void MFVideoSaveToFile(string fileName);

        void MFPrint(string text, double opacity, ref MF_RECT rect, eMFTextFlags flags, string properties = "");

        void MFOverlayRect(MFFrame overlay, MFFrame mask, ref MF_RECT rect, eMFOverlayFlags flags, double opacity,
            string chromaKey, string properties);
    }

    /// <summary>
    /// The frame type the SDK hands out.
    /// </summary>
    public interface MFFrame : IMFFrame
    {
    }
}
