using System;
using System.Windows;

namespace ElleVo.Common.Helpers
{
    public static class PointHelpers
    {
        /// <summary>
        /// Which side of the line from <paramref name="lineStart"/> through <paramref name="lineEnd"/> the point
        /// lies on, with Y pointing up (north): 1 on the left, -1 on the right, 0 on the line.
        /// </summary>
        public static int IsLeft(Point lineStart, Point lineEnd, Point point)
        {
            var cross = (lineEnd.X - lineStart.X) * (point.Y - lineStart.Y)
                        - (point.X - lineStart.X) * (lineEnd.Y - lineStart.Y);
            return Math.Sign(cross);
        }
    }
}
