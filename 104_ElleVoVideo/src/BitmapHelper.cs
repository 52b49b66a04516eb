/*
 * Encodes a Bitmap as PNG into an in-memory stream and returns the bytes, as an extension method
 * on Bitmap.
 */
using MFORMATSLib;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZXing;

namespace ElleVo.Video
{
    static class BitmapHelper
    {
        public static byte[] ImageToByte(this Bitmap img)
        {
            using (var ms = new MemoryStream())
            {
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}
