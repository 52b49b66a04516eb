using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Extensions;

public static class MatrixTransformRectExtensions
{
    /// <summary>
    /// The smallest axis-aligned rectangle that holds the rectangle after the transform (a
    /// rotation makes it larger than the turned rectangle itself). An empty rectangle stays
    /// empty.
    /// </summary>
    public static Rect Transform(this Matrix matrix, Rect rect)
    {
        return Rect.Transform(rect, matrix);
    }
}
