// Stand-in for MFORMATSLib: MFPreviewClass, the video preview renderer; it shows nothing here.
namespace MFORMATSLib
{
    public partial class MFPreviewClass
    {
        public void PreviewEnable(string channel, int audio, int video)
        {
        }

        public void ReceiverFramePut(MFFrame frame, int timeout, string hints = "")
        {
        }
    }
}
