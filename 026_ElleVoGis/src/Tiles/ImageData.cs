/*
 * Copies a bitmap's pixels once into a byte buffer and serves per-pixel channel reads by row and
 * column. It reads bytes 0 to 3 of each pixel as red, green, blue and alpha, in that order.
 */
using System.Windows.Media.Imaging;

namespace ElleVo.Gis.Tiles
{
    internal class ImageData
    {
        private readonly byte[] rawImage;

        public ImageData(BitmapSource bitmapSource)
        {
            BitmapSource = bitmapSource;
            // For a 32-bit format PixelSize is 4. Formats under 8 bits per pixel give 0.
            PixelSize = bitmapSource.Format.BitsPerPixel / 8;
            // The stride has no row padding. A 100-pixel-wide 32-bit image gets 400 bytes per row.
            Stride = bitmapSource.PixelWidth * PixelSize;
            Size = bitmapSource.PixelHeight * Stride;
            rawImage = new byte[Size];
            bitmapSource.CopyPixels(rawImage, Stride, 0);
        }

        public BitmapSource BitmapSource { get; }
        public int PixelSize { get; }
        public int Stride { get; }
        public int Size { get; }

        private byte Red(int idx)
        {
            return rawImage[idx * PixelSize];
        }

        private byte Green(int idx)
        {
            return rawImage[idx * PixelSize + 1];
        }

        private byte Blue(int idx)
        {
            return rawImage[idx * PixelSize + 2];
        }

        private byte Alpha(int idx)
        {
            // Reading offset 3 assumes at least four bytes per pixel.
            return rawImage[idx * PixelSize + 3];
        }

        private int ToIndex(int row, int col)
        {
            // Row-major pixel index. Row 2, column 5 of a 100-wide image gives 205, whose red byte
            // is at 205 * PixelSize.
            return row * BitmapSource.PixelWidth + col;
        }

        public byte R(int row, int col)
        {
            var idx = ToIndex(row, col);
            return Red(idx);
        }

        public byte G(int row, int col)
        {
            var idx = ToIndex(row, col);
            return Green(idx);
        }

        public byte B(int row, int col)
        {
            var idx = ToIndex(row, col);
            return Blue(idx);
        }

        public byte A(int row, int col)
        {
            var idx = ToIndex(row, col);
            return Alpha(idx);
        }
    }
}
