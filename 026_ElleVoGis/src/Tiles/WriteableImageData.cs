/*
 * Builds a new bitmap of a chosen size pixel by pixel. It takes format, palette and DPI from an
 * existing bitmap, but none of its pixels. Callers set channel bytes by row and column into a
 * zero-filled buffer, then call GetBitmapSource to produce a frozen bitmap from that buffer.
 * Channel offsets 0 to 3 match the ones ImageData reads, so pixels copied between the two keep
 * their channel order.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.Gis.Tiles
{
    internal class WriteableImageData
    {
        private readonly byte[] rawImage;

        public WriteableImageData(BitmapSource bitmapSource, int pixelWidth, int pixelHeight)
        {
            PixelSize = bitmapSource.Format.BitsPerPixel / 8;
            // The dimensions come from the arguments, not from the source bitmap, so the output
            // can differ in size from it.
            PixelHeight = pixelHeight;
            PixelWidth = pixelWidth;
            // No row padding. A 256-by-256 32-bit image gets 1024 bytes per row and 262144 bytes
            // in all.
            Stride = pixelWidth * PixelSize;
            Size = pixelHeight * Stride;
            // Pixels that are never set stay zero in every channel, including alpha.
            rawImage = new byte[Size];
            DpiX = bitmapSource.DpiX;
            DpiY = bitmapSource.DpiY;
            Palette = bitmapSource.Palette;
            Format = bitmapSource.Format;
        }

        public int PixelSize { get; }
        public int Stride { get; }
        public int Size { get; }
        public double DpiX { get; }
        public double DpiY { get; }
        private BitmapPalette Palette { get; }
        private int PixelHeight { get; }
        private int PixelWidth { get; }
        private PixelFormat Format { get; }

        private int ToIndex(int row, int col)
        {
            return row * PixelWidth + col;
        }

        public void SetR(int row, int col, byte value)
        {
            var idx = ToIndex(row, col);
            rawImage[idx * PixelSize] = value;
        }

        public void SetG(int row, int col, byte value)
        {
            var idx = ToIndex(row, col);
            rawImage[idx * PixelSize + 1] = value;
        }

        public void SetB(int row, int col, byte value)
        {
            var idx = ToIndex(row, col);
            rawImage[idx * PixelSize + 2] = value;
        }

        public void SetA(int row, int col, byte value)
        {
            var idx = ToIndex(row, col);
            // Writing offset 3 assumes at least four bytes per pixel.
            rawImage[idx * PixelSize + 3] = value;
        }

        public BitmapSource GetBitmapSource()
        {
            var bitmap = BitmapSource.Create(PixelWidth, PixelHeight, DpiX, DpiY, Format, Palette, rawImage, Stride);
            // Freezing makes the returned bitmap read-only, so it can be used from other threads.
            bitmap.Freeze();
            return bitmap;
        }
    }
}
