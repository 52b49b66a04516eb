// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): ViewportExtensions; the bitmap is what WPF draws of the control, as no 3D scene is drawn here.
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace HelixToolkit.Wpf.SharpDX
{
    public static class ViewportExtensions
    {
        public static BitmapSource RenderBitmap(this Viewport3DX viewport)
        {
            var width = Math.Max(1, (int)Math.Ceiling(viewport.ActualWidth));
            var height = Math.Max(1, (int)Math.Ceiling(viewport.ActualHeight));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(viewport);
            return bitmap;
        }
    }
}
