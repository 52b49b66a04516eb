using System.Windows;

namespace ElleVo.Common.Extensions;

public static class RectExtensions
{
    /// <summary>
    /// The centre of the rectangle.
    /// </summary>
    public static Point GetCenter(this Rect rect)
    {
        return new Point(rect.X + rect.Width / 2.0, rect.Y + rect.Height / 2.0);
    }
}
