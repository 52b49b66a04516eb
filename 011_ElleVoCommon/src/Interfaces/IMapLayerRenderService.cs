/*
 * Renders a window rectangle of a map layer either as an ImageOverlay or as a RenderTargetBitmap,
 * at 96 dpi unless another value is given. DataSource names the layer's source.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace ElleVo.Common.Interfaces
{
    public interface IMapLayerRenderService
    {
        string DataSource { get; }
        ImageOverlay CreateImageBrush(Rect windowRect, double dpi = 96);
        RenderTargetBitmap DoCreateImage(Rect windowRect, double dpi = 96);
    }
}
