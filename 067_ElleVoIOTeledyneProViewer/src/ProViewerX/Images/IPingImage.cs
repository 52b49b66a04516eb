/*
 * Ping image contract: pixel size, copying raw or color pixels into caller buffers from an offset,
 * and file export, each returning success.
 */
namespace ElleVo.IO.TeledyneProViewer.ProViewerX.Images
{
    public interface IPingImage
    {
        int Width { get; }

        int Height { get; }

        bool CopyRawPixels(ushort[] pixelBuffer, int offset, int count);

        bool CopyColorPixels(uint[] pixelBuffer, int offset, int count);

        bool ExportImage(ImageFormat format, string filename);
    }
}
