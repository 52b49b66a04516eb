/*
 * IPingImage whose Width and Height have no setter or initializer, so both read 0, and whose copy
 * and export methods each return false without writing the buffer or file.
 */
namespace ElleVo.IO.TeledyneProViewer.ProViewerX.Images
{
    public class RThetaImage : IPingImage
    {
        public int Width { get; }
        public int Height { get; }
        public bool CopyRawPixels(ushort[] pixelBuffer, int offset, int count)
        {
            return false;
        }

        public bool CopyColorPixels(uint[] pixelBuffer, int offset, int count)
        {
            return false;
        }

        public bool ExportImage(ImageFormat format, string filename)
        {
            return false;
        }
    }
}
