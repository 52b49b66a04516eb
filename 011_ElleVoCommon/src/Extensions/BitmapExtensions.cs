/*
 * Turns a WPF bitmap into PNG file bytes in memory, using a new encoder on each call.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace ElleVo.Common.Extensions;

public static class BitmapExtensions
{
    /// <summary>
    /// The image encoded as PNG.
    /// </summary>
    public static byte[] ToByteArray(this BitmapSource image)
    {
        var encoder = new PngBitmapEncoder();
        // The image becomes the encoder's only frame, because the encoder is created fresh here
        // and frames from earlier calls cannot carry over.
        encoder.Frames.Add(BitmapFrame.Create(image));
        using (var stream = new MemoryStream())
        {
            encoder.Save(stream);
            return stream.ToArray();
        }
    }
}
