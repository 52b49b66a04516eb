/*
 * Renders GIS layers off screen into images. The constructor starts a background STA thread with
 * its own dispatcher, waits until that dispatcher exists, and then queues Init on it, which builds
 * a hidden map with one GIS layer filled by GisLayerMapLayerViewModel. Rendering runs on that
 * thread: the map's world and window rectangles are set to the requested area, the map is
 * measured, arranged and laid out, and its viewport is drawn into a RenderTargetBitmap.
 * CreateImageBrush wraps the result as a frozen brush in an ImageOverlay, and DoCreateImage
 * returns the frozen bitmap itself.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ElleVo.Common.Interfaces;
using ElleVo.Gis.Layers;
using ElleVo.Maps;
using Brushes = System.Windows.Media.Brushes;

namespace ElleVo.Gis;

internal class GisMapLayerRenderService : IMapLayerRenderService
{
    /// <summary>
    /// Assigned on the render thread before the constructor's wait ends; later calls marshal onto
    /// this dispatcher.
    /// </summary>
    private Dispatcher? dispatcher;
    private readonly IGisLayerService gisLayerService;
    private Map? map;
    private GisLayerMapLayerViewModel? backgroundsMapLayerViewModel;

    [ImportingConstructor]
    public GisMapLayerRenderService(IGisLayerService gisLayerService)
    {
        this.gisLayerService = gisLayerService;
      
        // The event holds the constructor until the thread has assigned dispatcher, so it is set
        // before any other member can use it.
        using (var waitForThreadStart = new ManualResetEvent(false))
        {
            var thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                dispatcher.UnhandledException += (sender, e) =>
                {
                    // Without a debugger attached, unhandled exceptions on the render thread are
                    // marked handled so the dispatcher loop keeps running; with one attached, they
                    // surface.
                    if (!Debugger.IsAttached)
                    {
                        e.Handled = true;
                    }
                };

                waitForThreadStart.Set();
                // Keeps this thread in the dispatcher loop, processing queued work.
                Dispatcher.Run();
            })
            {
                Name = nameof(GisMapLayerRenderService),
            };
            // WPF visuals need an STA thread; IsBackground lets the process exit without waiting
            // for this thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();

            waitForThreadStart.WaitOne();
        }

        // Init is queued without waiting, so the constructor returns before the map exists.
        BeginInvoke(Init);
    }

    private void Invoke(Action action)
    {
        dispatcher!.Invoke(action);
    }

    private void BeginInvoke(Action action)
    {
        dispatcher!.BeginInvoke(action);
    }

    private void Init()
    {
        map = new Map()
        {
            Viewport =
            {
                Background = Brushes.Transparent,
            },
            GridDisplayType = MapGridDisplayType.None
        };

        // The layer is named from DataSource, the same value the service reports.
        var gisLayer = map.CreateMapLayer(DataSource);
        gisLayer.ZIndex = 1;
        map.AddLayer(gisLayer);

        backgroundsMapLayerViewModel = new GisLayerMapLayerViewModel(gisLayer, gisLayerService);
    }

    public string DataSource => "GIS";

    private ImageBrush? DoCreateImageBrush(Rect windowRect, double dpi = 96)
    {
        try
        {
            map.WindowScale = 1;
            map.WorldRect = windowRect;
            map.Measure(windowRect.Size);
            map.Arrange(new Rect(0, 0, windowRect.Width, windowRect.Height));
            map.UpdateLayout();
            // Y is negated for the window rectangle; for example, a request at (100, 200) with
            // size 500 by 300 sets WindowRect to (100, -200) with the same size.
            map.WindowRect = new Rect(windowRect.X, -windowRect.Y, windowRect.Width, windowRect.Height);

            // The pixel size scales with dpi against a baseline of 96, so a 500 by 300 area at 192
            // dpi gives a 1000 by 600 bitmap.
            var bmp = new RenderTargetBitmap((int)(windowRect.Width * dpi / 96), (int)(windowRect.Height * dpi / 96), dpi, dpi,
                PixelFormats.Default);

            bmp.Render(map.Viewport);

            var b = new ImageBrush(bmp);
            // Freezing lets the brush be used from threads other than the render thread.
            b.Freeze();
            return b;
        }
        catch (Exception ex)
        {
            // On failure the message is traced and null is returned, and CreateImageBrush still
            // wraps that null in an overlay.
            Trace.WriteLine("Failed to create 3D image brush: " + ex.Message);
        }

        return null;
    }

    public ImageOverlay? CreateImageBrush(Rect windowRect, double dpi = 96)
    {
        // Blocks the caller until the render thread has produced the brush.
        var imageBrush = dispatcher!.Invoke(() =>
        {
            return DoCreateImageBrush(windowRect, dpi);
        });

        return new ImageOverlay()
        {
            Rect = windowRect,
            ImageBrush = imageBrush
        };
    }

    public RenderTargetBitmap? DoCreateImage(Rect windowRect, double dpi = 96.0)
    {
        // When called from another thread, the method calls itself again on the render thread and
        // returns that result.
        if (!dispatcher!.CheckAccess())
        {
            return dispatcher.Invoke(() => DoCreateImage(windowRect, dpi));
        }

        try
        {
            map.WindowScale = 1;
            map.WorldRect = windowRect;
            // The measure size is the pixel size for dpi, so 500 by 300 at 192 dpi measures at
            // 1000 by 600, while Arrange below keeps the unscaled size.
            var measureSize = new Size((int)windowRect.Width * dpi / 96, (int)(windowRect.Height * dpi / 96));
            map.Measure(measureSize);
            map.Arrange(new Rect(0, 0, windowRect.Width, windowRect.Height));
            map.UpdateLayout();
            map.WindowRect = new Rect(windowRect.X, -windowRect.Y, windowRect.Width, windowRect.Height);

            var bmp = new RenderTargetBitmap((int)(windowRect.Width * dpi / 96), (int)(windowRect.Height * dpi / 96), dpi, dpi,
                PixelFormats.Default);

            bmp.Render(map.Viewport);
            // Freezing lets the bitmap cross from the render thread back to the caller.
            bmp.Freeze();
            return bmp;
        }
        catch (Exception ex)
        {
            Trace.WriteLine("Failed to create 3D image brush: " + ex.Message);
        }

        return null;
    }
}
