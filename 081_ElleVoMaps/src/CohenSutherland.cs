using System.Windows;

namespace ElleVo.Maps
{
    /// <summary>
    /// Cohen-Sutherland line clipping against an axis-aligned rectangle.
    /// </summary>
    public static class CohenSutherland
    {
        private const int Inside = 0;
        private const int Left = 1;
        private const int Right = 2;
        private const int Top = 4;     // y below rect.Top (the smaller y)
        private const int Bottom = 8;  // y beyond rect.Bottom (the larger y)

        private static int OutCode(Rect rect, Point point)
        {
            var code = Inside;

            if (point.X < rect.Left)
                code |= Left;
            else if (point.X > rect.Right)
                code |= Right;

            if (point.Y < rect.Top)
                code |= Top;
            else if (point.Y > rect.Bottom)
                code |= Bottom;

            return code;
        }

        /// <summary>
        /// Clips the segment p0-p1 to the rectangle (edges included). Returns false when no part
        /// of the segment lies in the rectangle, leaving the points as they were; otherwise moves
        /// the points to the ends of the visible part and returns true. An empty rectangle, or a
        /// point that is not a number, clips everything.
        /// </summary>
        public static bool LineClip(Rect rect, ref Point p0, ref Point p1)
        {
            if (rect.IsEmpty ||
                double.IsNaN(p0.X) || double.IsNaN(p0.Y) || double.IsNaN(p1.X) || double.IsNaN(p1.Y))
            {
                return false;
            }

            var x0 = p0.X;
            var y0 = p0.Y;
            var x1 = p1.X;
            var y1 = p1.Y;

            var code0 = OutCode(rect, p0);
            var code1 = OutCode(rect, p1);

            while (true)
            {
                if ((code0 | code1) == Inside)
                {
                    // Both ends inside: the (possibly shortened) segment is visible.
                    p0 = new Point(x0, y0);
                    p1 = new Point(x1, y1);
                    return true;
                }

                if ((code0 & code1) != 0)
                {
                    // Both ends on the same outer side: nothing visible.
                    return false;
                }

                // Move the end that is outside onto the edge it crosses.
                var codeOut = code0 != Inside ? code0 : code1;
                double x, y;

                if ((codeOut & Bottom) != 0)
                {
                    x = x0 + (x1 - x0) * (rect.Bottom - y0) / (y1 - y0);
                    y = rect.Bottom;
                }
                else if ((codeOut & Top) != 0)
                {
                    x = x0 + (x1 - x0) * (rect.Top - y0) / (y1 - y0);
                    y = rect.Top;
                }
                else if ((codeOut & Right) != 0)
                {
                    y = y0 + (y1 - y0) * (rect.Right - x0) / (x1 - x0);
                    x = rect.Right;
                }
                else
                {
                    y = y0 + (y1 - y0) * (rect.Left - x0) / (x1 - x0);
                    x = rect.Left;
                }

                if (codeOut == code0)
                {
                    x0 = x;
                    y0 = y;
                    code0 = OutCode(rect, new Point(x0, y0));
                }
                else
                {
                    x1 = x;
                    y1 = y;
                    code1 = OutCode(rect, new Point(x1, y1));
                }
            }
        }
    }
}
