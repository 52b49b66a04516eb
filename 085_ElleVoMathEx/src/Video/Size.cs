/*
 * Holds an immutable pixel width and height that compare and hash by value.
 */
using System;

namespace ElleVo.MathEx.Video
{
    /// <summary>
    /// An image size in whole pixels.
    /// </summary>
    public class Size : IEquatable<Size>
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public bool Equals(Size other)
        {
            if (other is null)
            {
                return false;
            }

            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj) => Equals(obj as Size);

        public override int GetHashCode()
        {
            unchecked
            {
                // Scaling width by 397 before the XOR keeps swapped sizes apart: 2 x 3 hashes to
                // 793, 3 x 2 to 1189; unchecked lets the product wrap instead of throwing.
                return (Width * 397) ^ Height;
            }
        }

        public override string ToString() => Width + " x " + Height;
    }
}
