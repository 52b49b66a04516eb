using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ElleVo.Maps
{
    /// <summary>
    /// Renders the map layers inside a world window to an image without blocking the caller. The
    /// service owns its render thread, so it is disposed when no longer needed.
    /// </summary>
    public interface IMapLayerRenderTaskService : IDisposable
    {
        /// <summary>
        /// dpi defaults to 96, the WPF device-independent unit density.
        /// </summary>
        Task<BitmapSource> CreateImageAsync(Rect windowRect, double dpi = 96.0);
    }
}
