// Stand-in for MFORMATSLib: MFWriterClass, the file writer. Without the SDK's encoders no file can be written here.
using System;

namespace MFORMATSLib
{
    public partial class MFWriterClass
    {
        public void WriterSet(string fileName, int flags, string properties)
        {
            throw new NotSupportedException($"MFormats stand-in: cannot write '{fileName}' (the MFormats SDK is not available here).");
        }

        /// <summary>Gives "" for both while no file is being written.</summary>
        public void WriterGet(out string fileName, out string properties)
        {
            fileName = string.Empty;
            properties = string.Empty;
        }

        public void WriterClose(int flags)
        {
        }

        public void ReceiverFramePut(MFFrame frame, int timeout, string hints = "")
        {
        }
    }
}
