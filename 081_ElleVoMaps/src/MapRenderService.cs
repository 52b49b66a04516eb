/*
 * Renders the map overlay layers into bitmaps on its own STA thread, which runs a dispatcher. The
 * constructor starts that thread and blocks until its dispatcher exists. When MEF has filled the
 * layer factories, it queues Init on the thread to build the Map and one layer view model per
 * factory. CreateImageBrush and CreateImageAsync marshal each render onto that thread, where the
 * layout is set and the viewport is drawn to a frozen bitmap. Both return an empty result while
 * Init has not yet run or when rendering throws.
 */
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Maps.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ElleVo.Maps
{
    /// <summary>
    /// Render map as image to keep bandwidth low. 
    /// </summary>
    [Export(typeof(MapRenderService))]
    public class MapRenderService : IMapLayerRenderTaskService, IMapLayerRenderService, IPartImportsSatisfiedNotification
    {
        private Dispatcher _dispatcher;

        public MapRenderService()
        {
            // The event makes the constructor wait until _dispatcher is assigned, so later Invoke
            // and BeginInvoke calls never see it null.
            using (ManualResetEvent waitForThreadStart = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    // Outside the debugger, exceptions are marked handled, so the dispatcher loop
                    // and with it the render thread keep running.
                    _dispatcher.UnhandledException += (sender, e) =>
                    {
                        // If We are debugging, let visual studio handle the exception and take us to the code that threw it.
                        if (!Debugger.IsAttached)
                        {
                            e.Handled = true;
                        }
                    };

                    waitForThreadStart.Set();
                    // Blocks, pumping this thread's queue until the dispatcher shuts down.
                    Dispatcher.Run();
                })
                {
                    Name = "MapRenderService"
                };

                // WPF visuals need an STA thread. IsBackground lets the process exit without
                // stopping this thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();

                waitForThreadStart.WaitOne();
            }
        }

        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            // Queued rather than invoked, so a render request arriving before Init has run finds
            // map null and returns null.
            BeginInvoke(Init);
        }

        private void Invoke(Action action)
        {
            _dispatcher.Invoke(action);
        }

        private void BeginInvoke(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        private Map map;

        private MapViewModel mapViewModel;

        [ImportMany]
        private IEnumerable<IMapLayerFactory> _mapLayerFactories;

        private readonly List<MapLayerViewModel> _mapLayers = new List<MapLayerViewModel>();

        /// <summary>
        /// Runs on the render thread, so the Map and its layers belong to that thread and must only
        /// be used through the dispatcher.
        /// </summary>
        private void Init()
        {
            map = new Map();

            map.Viewport.Background = Brushes.Transparent;

            map.GridDisplayType = MapGridDisplayType.None;

            var configPath = Path.Combine(Config.LocalConfigProjectFolder, "MapOverlayConfig.xml");
            map.ConfigFilePath = configPath;

            map.LoadConfig();
            // Set again after LoadConfig, so the viewport ends up transparent whatever loading
            // changed.
            map.Viewport.Background = Brushes.Transparent;

            // A factory that throws is skipped silently; the remaining layers are still created.
            foreach (var factory in _mapLayerFactories)
            {
                try
                {
                    _mapLayers.Add(factory.CreateMapLayerViewModel(map));
                }
                catch
                {
                }
            }
        }

        public string DataSource => "Map Overlay";

        private ImageBrush DoCreateImageBrush(Rect windowRect, double dpi = 96.0)
        {
            if (map == null) return null;

            try
            {
                // Pixel size scales with dpi; a 500×400 window at 144 dpi renders at 750×600.
                var renderSize = new Size(windowRect.Width * dpi / 96.0, windowRect.Height * dpi / 96.0);

                map.Measure(renderSize);
                map.Arrange(new Rect(0, 0, renderSize.Width, renderSize.Height));
                map.UpdateLayout();

                // The Y origin is negated to match the map's flipped Y axis.
                map.ZoomWindow(new Rect(windowRect.X, -windowRect.Y, windowRect.Width, windowRect.Height));

                var bitmap = new RenderTargetBitmap((int)(renderSize.Width), (int)(renderSize.Height), 96.0, 96.0, PixelFormats.Default);
                bitmap.Render(map.Viewport);

                var sourceBrush = new ImageBrush(bitmap);
                // Freezing lets the brush be used on threads other than the render thread.
                sourceBrush.Freeze();

                return sourceBrush;

            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to create 3D image brush: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Encodes the bitmap as PNG and writes it under a new temporary name with its extension
        /// changed to .png.
        /// </summary>
        private static void SaveToTempFile(RenderTargetBitmap rtb)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                bytes = ms.ToArray();
            }
            File.WriteAllBytes(Path.ChangeExtension(Path.GetTempFileName(), "png"), bytes);
        }

        public RenderTargetBitmap DoCreateImage(Rect windowRect, double dpi = 96.0)
        {
            if (map == null)
            {
                return null;
            }

            try
            {
                map.WindowScale = 1;
                map.WorldRect = windowRect;

                map.Measure(windowRect.Size);
                map.Arrange(new Rect(0, 0, windowRect.Width, windowRect.Height));
                map.UpdateLayout();

                map.WindowRect = new Rect(windowRect.X, -windowRect.Y, windowRect.Width, windowRect.Height);

                // The pixel count scales with dpi, and the same dpi is written into the bitmap so
                // its logical size stays the window size; 400×300 at 192 dpi gives 800×600 pixels.
                var bitmap = new RenderTargetBitmap((int)(windowRect.Width * dpi / 96),
                    (int)(windowRect.Height * dpi / 96),
                    dpi, dpi,
                    PixelFormats.Default);

                bitmap.Render(map.Viewport);
                bitmap.Freeze();

                return bitmap;

            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to create 3D image brush: {ex.Message}");
                return null;
            }
        }

        public ImageOverlay CreateImageBrush(Rect windowRect, double dpi = 96.0)
        {
            // Blocks the caller until the render thread finishes. An overlay is returned even when
            // the brush is null.
            var brush = _dispatcher.Invoke(() => DoCreateImageBrush(windowRect, dpi));

            return new ImageOverlay { Rect = windowRect, ImageBrush = brush };
        }

        public async Task<BitmapSource> CreateImageAsync(Rect windowRect, double dpi = 96.0)
        {
            // Awaits the render without blocking the caller; the result can be null as in
            // DoCreateImage.
            var result = await _dispatcher.InvokeAsync(() => DoCreateImage(windowRect, dpi));
            return result;
        }

        /// <summary>
        /// Layers are disposed before the map they were created from.
        /// </summary>
        public void Dispose()
        {
            foreach (var i in _mapLayers)
            {
                i.Dispose();
            }

            map?.Dispose();
        }
    }
}
