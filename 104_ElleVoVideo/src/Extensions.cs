/*
 * Turns a set of ZXing result points into their axis-aligned bounding rectangle, grown by a
 * padding on every side; a null array gives Rectangle.Empty.
 */
using System.Drawing;
using ZXing;

namespace ElleVo.Video
{
    static class Extensions
    {
        public static Rectangle ToRectange(this ResultPoint[] resultPoints, Size padding)
        {
            if (resultPoints == null)
                return Rectangle.Empty;

            float left = float.MaxValue, right = float.MinValue, top = float.MaxValue, bottom = float.MinValue;

            foreach (var point in resultPoints)
            {
                if (point.X < left)
                    left = point.X;
                if (point.X > right)
                    right = point.X;
                if (point.Y < top)
                    top = point.Y;
                if (point.Y > bottom)
                    bottom = point.Y;
            }

            var width = (int)(right - left);
            var height = (int)(bottom - top);

            // Edges are truncated to int; e.g. points (10,20),(50,20),(10,60) give (10,20,40,40),
            // which padding 10×10 inflates on each side to (0,10,60,60).
            var rect = new Rectangle((int)left, (int)top, width, height);
            rect.Inflate(padding);

            return rect;
        }
    }
}
