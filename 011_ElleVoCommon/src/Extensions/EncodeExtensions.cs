using System.IO;
using System.Windows.Media.Imaging;

namespace ElleVo.Common.Extensions;

public static class EncodeExtensions
{
    /// <summary>
    /// The image as the file bytes of the given encoder's format (PNG, JPEG, ...). The encoder
    /// takes the image as a new frame, so a fresh encoder is passed for each image.
    /// </summary>
    public static byte[] Encode(this BitmapSource image, BitmapEncoder encoder)
    {
        encoder.Frames.Add(BitmapFrame.Create(image));
        using (var stream = new MemoryStream())
        {
            encoder.Save(stream);
            return stream.ToArray();
        }
    }
}
