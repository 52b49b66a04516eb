/*
 * Renders backgrounds to images off the UI thread and is exported to MEF as a map layer render
 * service for the Backgrounds data source. The constructor starts a dedicated STA background
 * thread running its own WPF dispatcher and waits until that dispatcher exists. It then queues
 * Init, which builds a private transparent map with no grid and a backgrounds layer view model
 * bound to the service. Every method that touches this map has to run on that dispatcher:
 * DoCreateImage marshals itself there, and CreateImageBrush does a layout pass and a render in two
 * separate blocking dispatcher calls with a pause between them.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ElleVo.Backgrounds.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Maps;

namespace ElleVo.Backgrounds.ViewModels
{
    [Export(typeof(IMapLayerRenderService))]
    public class BackgroundMapRenderServiceDispatcher : IMapLayerRenderService
    {
        /// <summary>
        /// Assigned on the worker thread; the wait in the constructor makes sure it is set before
        /// any method reads it.
        /// </summary>
        private Dispatcher dispatcher;
        private readonly IMapBackgroundService mapBackgroundService;

        private Map map;
        private BackgroundsMapLayerViewModel backgroundsMapLayerViewModel;

        /// <summary>
        /// Written to the trace output on each DoCreateImage call, which tells instances apart when
        /// more than one exists.
        /// </summary>
        private Guid thisInstanceGuid;

        [ImportingConstructor]
        public BackgroundMapRenderServiceDispatcher(
            IMapBackgroundService mapBackgroundService)
        {
            thisInstanceGuid = Guid.NewGuid();
            this.mapBackgroundService = mapBackgroundService;

            using (var waitForThreadStart = new ManualResetEvent(false))
            {
                var processingThread =
                    new Thread(() =>
                    {
                        // Create and Run our dispatcher
                        dispatcher = Dispatcher.CurrentDispatcher;
                        
                        // Unhandled dispatcher exceptions are marked handled unless a debugger is
                        // attached, so the render thread keeps running after a failed job.
                        dispatcher.UnhandledException += (sender, e) =>
                        {
                            if (!System.Diagnostics.Debugger.IsAttached)
                            {
                                e.Handled = true;
                            }
                        };
                        // Signals before Dispatcher.Run, because Run blocks this thread for as
                        // long as the dispatcher runs.
                        waitForThreadStart.Set();
                        Dispatcher.Run();
                    })
                    {
                        Name = "BackgroundMapRenderServiceDispatcher"
                    };

                // Start and wait for our thread, so we don't continue before this
                // has finished starting
                processingThread.SetApartmentState(ApartmentState.STA);
                // As a background thread it does not keep the process alive at shutdown.
                processingThread.IsBackground = true;
                processingThread.Start();

                // Blocks until the dispatcher field is set; without this wait, the BeginInvoke
                // below could find no dispatcher.
                waitForThreadStart.WaitOne();
            }
            // Init is queued rather than called, so the map and its layer view model are created
            // on the dispatcher thread that owns them.
            BeginInvoke(Init);
        }

        private void Invoke(Action action)
        {
            dispatcher.Invoke(action);
        }

        private void BeginInvoke(Action action)
        {
            dispatcher.BeginInvoke(action);
        }

        // Initialize a map to be used for image creation
        private void Init()
        {
            // create the map
            map = new Map();

            // set the background to transparent
            map.Viewport.Background = Brushes.Transparent;

            // don't display the grid
            map.GridDisplayType = MapGridDisplayType.None;

            // Get the map layer for backgrounds
            var layer = map.CreateMapLayer(LocalizedResources.Strings.Backgrounds);
            layer.ZIndex = 2;
            map.AddLayer(layer);

            // create an instance of the BackgroundMapViewModel to draw the Background
            backgroundsMapLayerViewModel = new BackgroundsMapLayerViewModel(layer, mapBackgroundService);
        }

        public string DataSource => "Backgrounds";

        // create the image - this creates a fresh empty instance of the map that
        // can be used with an imagebrush
        public RenderTargetBitmap DoCreateImage(Rect windowRect, double dpi = 96)
        {
            // A call from another thread re-enters this method through a blocking Invoke, so the
            // body below always runs on the dispatcher thread.
            if (!dispatcher.CheckAccess())
            {
                return dispatcher.Invoke(() => DoCreateImage(windowRect, dpi));
            }

            try
            {
                System.Diagnostics.Trace.WriteLine("BackgroundService: " + thisInstanceGuid);

                // set the window scale to 1
                map.WindowScale = 1;

                // set the visible area
                map.WorldRect = windowRect;

                // measure the size
                var size = new Size(
                    (int) windowRect.Width * dpi / 96.0,
                    (int) (windowRect.Height * dpi / 96.0));
                
                // Measure, Arrange and UpdateLayout give the off-screen map a layout before it is
                // rendered. For example, a 500 by 300 rect at 144 dpi gives a 750 by 450 pixel
                // measure size and bitmap, while arrange uses the unscaled 500 by 300.
                map.Measure(size);

                // arrange the size
                map.Arrange(new Rect(0, 0, windowRect.Width, windowRect.Height));

                // update layout
                map.UpdateLayout();

                // set the window rect
                map.WindowRect = new Rect(
                    windowRect.X,
                    -windowRect.Y,
                    windowRect.Width,
                    windowRect.Height);

                // render the map
                var bitmap = new RenderTargetBitmap(
                    (int) (windowRect.Width * dpi / 96.0),
                    (int) (windowRect.Height * dpi / 96.0),
                    dpi, dpi, PixelFormats.Default);
                bitmap.Render(map.Viewport);
                // Freezing lets the calling thread use the bitmap even though the dispatcher
                // thread created it.
                bitmap.Freeze();

                // return the bitmap
                return bitmap;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Failed to create 3D image brush: " + ex.Message);
                // Any failure returns null, so callers have to handle a missing image.
                return null;
            }
        }

        /// <summary>
        /// Renders whatever the viewport currently shows, so the layout set up by TheFirstPart must
        /// already have run on the dispatcher; the frozen brush can then be used from other
        /// threads.
        /// </summary>
        private ImageBrush DoCreateImageBrush(Rect windowRect, double dpi = 96)
        {
            try
            {
                // render the map
                var width = (int)(windowRect.Width * dpi / 96);
                var height = (int)(windowRect.Height * dpi / 96);
                var bitmap = new RenderTargetBitmap(width, height, dpi, dpi, PixelFormats.Default);

                bitmap.Render(map.Viewport);
                var imageBrush = new ImageBrush(bitmap);
                imageBrush.Freeze();

                // return the brush
                return imageBrush;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Failed to create 3D image brush: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Sets up the map view like the first half of DoCreateImage, but measures at the unscaled
        /// rect size.
        /// </summary>
        private void TheFirstPart(Rect windowRect, double dpi = 96)
        {
            // set the window scale to 1
            map.WindowScale = 1;

            // set the visible area
            map.WorldRect = windowRect;

            // measure the size
            map.Measure(windowRect.Size);

            // arrange the size
            map.Arrange(new Rect(0, 0, windowRect.Width, windowRect.Height));

            // update layout
            map.UpdateLayout();

            // set the window rect
            map.WindowRect = new Rect(
                windowRect.X,
                -windowRect.Y,
                windowRect.Width,
                windowRect.Height);
        }

        /// <summary>
        /// Blocks the caller through the layout call, a fixed 2000 ms sleep and the render call, so
        /// each overlay takes at least two seconds. The returned overlay pairs the input rect with
        /// the brush, which is null if rendering failed.
        /// </summary>
        public ImageOverlay CreateImageBrush(Rect windowRect, double dpi = 96)
        {
            dispatcher.Invoke(() =>
            {
                TheFirstPart(windowRect, dpi);
            });

            // The sleep runs on the caller's thread, which leaves the dispatcher free to process
            // queued work between the layout call and the render call.
            Thread.Sleep(2000);

            var propertyTab = dispatcher.Invoke(() =>
            {
                return DoCreateImageBrush(windowRect, dpi);
            });

            var pTab = new ImageOverlay
            {
                Rect = windowRect,
                ImageBrush = propertyTab
            };

            return pTab;
        }
    }
}
