/*
 * File formats that IPingImage.ExportImage accepts: raw binary or bitmap.
 */
namespace ElleVo.IO.TeledyneProViewer.ProViewerX.Images
{
    public enum ImageFormat
    {
        RawBinary,
        Bmp
    }

}
