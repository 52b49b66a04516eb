// Stand-in for MFORMATSLib: MFReaderClass, the file/stream reader source. Without the SDK's decoders nothing can be opened here.
using System;

namespace MFORMATSLib
{
    public partial class MFReaderClass : IMFSource
    {
        public void ReaderOpen(string fileName, string properties)
        {
            throw new NotSupportedException($"MFormats stand-in: cannot open '{fileName}' (the MFormats SDK is not available here).");
        }

        public void ReaderClose()
        {
        }

        public void SourceFrameGet(int timeout, out MFFrame frame, string hints = "")
        {
            frame = null;
        }

        public void SourceAVPropsGet(out M_AV_PROPS props)
        {
            props = default;
        }

        public void SourceFrameConvertedGetByTime(ref M_AV_PROPS props, double time, int timeout, out MFFrame frame, string hints)
        {
            frame = null;
        }
    }
}
