// Stand-in for MFORMATSLib: MFFactoryClass, which makes SDK frames; without the SDK no frame can be made here.
using System;

namespace MFORMATSLib
{
    public class MFFactoryClass
    {
        public void MFFrameCreateFromMem(ref M_AV_PROPS props, long videoPointer, int audioSamples, long audioPointer,
            out MFFrame frame, string properties)
        {
            throw new NotSupportedException("MFormats stand-in: frames cannot be created (the MFormats SDK is not available here).");
        }
    }
}
