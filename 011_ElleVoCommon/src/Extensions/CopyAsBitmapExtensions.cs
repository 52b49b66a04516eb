using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.Common.Extensions;

public static class CopyAsBitmapExtensions
{
    /// <summary>
    /// A picture of the element as it is laid out now, at the given resolution (96 dpi gives one
    /// pixel per device-independent unit, 192 dpi twice as many each way). The bitmap is frozen,
    /// so other threads can use it.
    /// </summary>
    public static BitmapSource CopyAsBitmap(this FrameworkElement element, double dpi = 96.0)
    {
        var width = Math.Max(1, (int)Math.Ceiling(element.ActualWidth * dpi / 96.0));
        var height = Math.Max(1, (int)Math.Ceiling(element.ActualHeight * dpi / 96.0));

        // Drawing through a visual brush puts the element at the bitmap's origin, whatever its
        // offset inside its parent.
        var drawing = new DrawingVisual();
        using (var dc = drawing.RenderOpen())
        {
            dc.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, element.ActualWidth, element.ActualHeight));
        }

        var bitmap = new RenderTargetBitmap(width, height, dpi, dpi, PixelFormats.Pbgra32);
        bitmap.Render(drawing);
        bitmap.Freeze();
        return bitmap;
    }
}
