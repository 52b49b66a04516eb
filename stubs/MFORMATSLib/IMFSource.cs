// Stand-in for MFORMATSLib: IMFSource, something frames are pulled from (a live device or a file reader).
namespace MFORMATSLib
{
    public interface IMFSource
    {
        /// <summary>Gives null when no frame comes.</summary>
        void SourceFrameGet(int timeout, out MFFrame frame, string hints = "");

        void SourceAVPropsGet(out M_AV_PROPS props);

        /// <summary>Gives null when no frame comes.</summary>
        void SourceFrameConvertedGetByTime(ref M_AV_PROPS props, double time, int timeout, out MFFrame frame, string hints);
    }
}
