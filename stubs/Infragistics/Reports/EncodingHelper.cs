// Stand-in for Infragistics: encodes bitmaps that the rendering services produce.
using System.IO;
using System.Windows.Media.Imaging;

namespace Infragistics.Reports;

public static class EncodingHelper
{
    /// <summary>Encodes the bitmap as PNG on the calling (UI) thread.</summary>
    public static byte[] Encode(BitmapSource bitmap)
    {
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using (var stream = new MemoryStream())
        {
            encoder.Save(stream);
            return stream.ToArray();
        }
    }

    /// <summary>Encodes the bitmap as PNG from a frozen copy, so any thread may call it.</summary>
    public static byte[] EncodeNoUiThread(BitmapSource bitmap)
    {
        var source = bitmap;
        if (!source.IsFrozen && source.CanFreeze)
        {
            source = source.Clone();
            source.Freeze();
        }

        return Encode(source);
    }
}
