/*
 * Converts between encoded image bytes and WPF bitmaps. It offers two ways to decode bytes into
 * frozen bitmaps, and one way to encode any BitmapSource as PNG bytes.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.Common.VideoCommon
{
    public static class ImageExtensions
    {
        public static BitmapSource BytesToImageSource(this byte[] buffer)
        {
            ImageSourceConverter isc = new ImageSourceConverter();
            BitmapSource source = (BitmapSource)isc.ConvertFrom(buffer);
            // Freezing makes the bitmap read-only, so it can be used from threads other than the
            // one that decoded it.
            source.Freeze();
            return source;
        }

        public static BitmapImage ToBitmapImage(this byte[] array)
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // The stream has to be set between BeginInit and EndInit to be decoded. It is not
            // disposed here.
            bitmapImage.StreamSource = new System.IO.MemoryStream(array);
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }
        public static byte[] BitmapSourceToBytes(this BitmapSource bs)
        {
            //Create the stream. AutoDisposed. 
            using (var ms = new MemoryStream())
            {
                //Create encoder
                var encoder = new PngBitmapEncoder();

                encoder.Frames.Add(BitmapFrame.Create(bs));
                encoder.Save(ms);

                // ToArray copies the encoded bytes out before the using block disposes the stream.
                return ms.ToArray();
            }
        }
    }
}
