using System.IO;
using System.Windows.Media.Imaging;

namespace ElleVo.Common;

public static class BitmapStreamExtensions
{
    /// <summary>
    /// The image encoded as PNG in a memory stream positioned at its start, e.g. for a texture.
    /// </summary>
    public static MemoryStream ToMemoryStream(this BitmapSource image)
    {
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(image));
        var stream = new MemoryStream();
        encoder.Save(stream);
        stream.Position = 0;
        return stream;
    }
}
