/*
 * Map layer that shows a WMS map image for the visible area. Cull records the visible world
 * envelope and its counterpart in the service's CRS. Render, config changes and the optional
 * periodic loop call RefreshImageAsync. It waits a second, cancelling any earlier pending refresh,
 * then LoadImageAsync requests an image for the recorded envelope off the UI thread, and
 * Render(ImageInfo) draws the result on the UI thread. Between refreshes the last drawn image is
 * shifted with a render transform so it moves with the map.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.Gis.Core;
using ElleVo.Gis.Wms.Models;
using ElleVo.Maps;
using Microsoft.Extensions.Logging;
using NetTopologySuite.Geometries;
using Point = System.Windows.Point;

namespace ElleVo.Gis.Wms.ViewModels
{
    [Guid("82EBC28B-FEE9-4A4E-AEB4-BB0CA01E37E6")]
    internal class WmsMapEntityLayer : MapEntityLayer, IDisposable
    {
        private class ImageInfo
        {
            public Envelope MapBoundingBox { get; set; }
            public Size MapRenderSize { get; set; }
            public Envelope SourceBoundingBox { get; set; }
            public double MapScale { get; set; }
            public ImageSource ImageSource { get; set; }
            public Point RenderedOrigin { get; set; }
        }

        private readonly WmsLayer _wmsLayer;

        private readonly DrawingVisual _imageVisual;
        /// <summary>
        /// Taken in the constructor from the current synchronization context, so the layer has to
        /// be constructed on the UI thread; FromCurrentSynchronizationContext throws when there is
        /// no context.
        /// </summary>
        private readonly TaskScheduler _uiTaskScheduler;

        private readonly AsyncProcessingLoop _periodicRefreshAsync;
        private GisTransformation _gisTransformation;

        /// <summary>
        /// Starts as an empty NetTopologySuite envelope, which LoadImageAsync treats as nothing to
        /// request until Cull has run.
        /// </summary>
        private Envelope _worldEnvelope = new Envelope();

        private Envelope _sourceEnvelope = new Envelope();

        private IHorizontalCrs _horizontalCrs;

        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// The last image drawn, kept so Render(double) can shift it while a newer image loads.
        /// </summary>
        private ImageInfo _renderedImageInfo;


        public WmsMapEntityLayer(Map map, WmsLayer wmsLayer, MapLayer parentLayer = null) : base(map, wmsLayer.Id,
            wmsLayer.LayerName, parentLayer)
        {
            _wmsLayer = wmsLayer;

            _uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            _periodicRefreshAsync = new AsyncProcessingLoop();

            _imageVisual = new DrawingVisual();
            AddVisual(_imageVisual);

            ApplyConfig(_wmsLayer.Config);

            wmsLayer.ConfigChanged += WmsLayerOnConfigChanged;
            map.Projection.Changed += OnProjectionChanged;
            Task.Run(RefreshImageAsync);
        }

        private void OnProjectionChanged(object sender, EventArgs<int> e)
        {
            // A fresh instance drops reprojectors built for the previous working CRS, because
            // GisTransformation's cache check compares only the source code.
            _gisTransformation = new GisTransformation(_wmsLayer.CrsId);
        }

        public void Dispose()
        {
            _wmsLayer.ConfigChanged -= WmsLayerOnConfigChanged;
            Map.Projection.Changed -= OnProjectionChanged;
            CleanupPeriodicRefresh();
        }

        private void WmsLayerOnConfigChanged(object sender, EventArgs eventArgs)
        {
            ApplyConfig(_wmsLayer.Config);
            Task.Run(RefreshImageAsync);
        }

        private void ApplyConfig(WmsLayerConfig config)
        {
            Opacity = config.Opacity;
            SetValue(Panel.ZIndexProperty, config.SequenceNumber);
            _gisTransformation = new GisTransformation(_wmsLayer.CrsId);
            _horizontalCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == _wmsLayer.CrsId);
            InitializePeriodicRefresh();
        }

        private void InitializePeriodicRefresh()
        {
            CleanupPeriodicRefresh();
            if (_wmsLayer.Config.AutoRefresh)
            {
                // The configured interval is raised to at least 10 seconds, e.g. 3 s becomes 10 s;
                // longer values are kept.
                _periodicRefreshAsync.Interval = MathHelpers.Clamp(_wmsLayer.Config.RefreshInterval,
                    TimeSpan.FromSeconds(10), TimeSpan.MaxValue);
                _periodicRefreshAsync.Start(DoPeriodic, CancellationToken.None, _periodicRefreshAsync.Interval);
            }
        }

        public void CleanupPeriodicRefresh()
        {
            _periodicRefreshAsync.Stop();
        }

        private async Task DoPeriodic()
        {
            try
            {
                await RefreshImageAsync();
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);
            }
        }

        public override void Cull(Rect cullRect)
        {
            // Y is negated between view and world: Left 0, Top 10, Width 100, Height 50 (Bottom
            // 60) give world X 0 to 100 and Y -60 to -10, and CullRect at (0, -60) with the same
            // size.
            CullRect = new Rect(cullRect.Left, -cullRect.Bottom, cullRect.Width, cullRect.Height);
            _worldEnvelope = new Envelope(cullRect.Left, cullRect.Right, -cullRect.Top, -cullRect.Bottom);
            // Derived here so the next image request asks for the area that matches this cull.
            _sourceEnvelope = _gisTransformation.ToSource(_worldEnvelope);
        }

        private void ClearVisual()
        {
            // Opening and at once closing the drawing context leaves the visual empty.
            using (_imageVisual.RenderOpen())
            {
            }
        }

        public override void Render(double scale)
        {
            if (Visibility != Visibility.Visible)
            {
                ClearVisual();
                return;
            }

            if (_renderedImageInfo != null)
            {
                // The offset is where the old image's top-left corner now falls in view
                // coordinates minus where it was drawn; translating by it keeps the stale image
                // aligned with the map after a pan until a new one is drawn.
                var baseWorldPosition = Map.Projection.WorldToView(_renderedImageInfo.MapBoundingBox.MinX, _renderedImageInfo.MapBoundingBox.MaxY) - _renderedImageInfo.RenderedOrigin;
                var step1 = Matrix.Identity;
                step1.Translate(baseWorldPosition.X, baseWorldPosition.Y);
                RenderTransform = new MatrixTransform(step1);
            }

            // Every render, including each pan step, restarts the refresh delay.
            Task.Run(RefreshImageAsync);
        }

        private Task RefreshImageAsync()
        {
            // Cancelling the previous source stops its pending delay or request, so rapid calls
            // collapse into a single request about a second after the last one.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            return Task.Delay(TimeSpan.FromMilliseconds(1000), _cancellationTokenSource.Token)
                .ContinueWith(_ => LoadImageAsync(_cancellationTokenSource.Token)
                    .ContinueWith(t =>
                    {
                        // Runs on the UI scheduler and only if loading ran to completion without
                        // cancellation; a null result is ignored by Render.
                        Render(t.Result);
                    }, _cancellationTokenSource.Token, TaskContinuationOptions.OnlyOnRanToCompletion, _uiTaskScheduler), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        private async Task<ImageInfo> LoadImageAsync(CancellationToken cancellationToken)
        {
            // Nothing has been culled yet, so there is no area to request.
            if (_worldEnvelope.IsNull)
                return null;

            var stopWatch = Stopwatch.StartNew();
            // The render size is the world extent times Map.Scale, e.g. 200 by 100 world units at
            // scale 2 asks for a 400 by 200 image; the envelopes are captured now because Cull may
            // replace the fields while the request runs.
            var imageInfo = new ImageInfo
            {
                MapBoundingBox = _worldEnvelope,
                SourceBoundingBox = _sourceEnvelope,
                MapRenderSize = new Size(_worldEnvelope.Width * Map.Scale, _worldEnvelope.Height * Map.Scale),
                MapScale = Map.Scale
            };

            try
            {
                double minx = _sourceEnvelope.MinX;
                double miny = _sourceEnvelope.MinY;
                double maxx = _sourceEnvelope.MaxX;
                double maxy= _sourceEnvelope.MaxY;

                // For a geographic source CRS the axes are swapped, so the request gives Y values
                // before X values.
                if (_horizontalCrs.IsGeographic2D)
                {
                    minx = _sourceEnvelope.MinY;
                    miny = _sourceEnvelope.MinX;
                    maxx = _sourceEnvelope.MaxY;
                    maxy = _sourceEnvelope.MaxX;
                }

                (string mimeType, byte[] mapSource) = await _wmsLayer.WmsSource.GetMapStreamAsync(
                    minx,
                    miny,
                    maxx,
                    maxy,
                    imageInfo.MapRenderSize.Width, imageInfo.MapRenderSize.Height, _wmsLayer.CrsId, cancellationToken);

                // Only image MIME types produce a result; text responses are logged at debug
                // level, and anything else falls through to return null.
                if (mimeType?.StartsWith("image") ?? false)
                {
                    var mapDataStream = new MemoryStream(mapSource);
                    var image = new BitmapImage();
                    // OnLoad reads the whole stream during EndInit, and Freeze lets a bitmap built
                    // off the UI thread be drawn on the UI thread.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.BeginInit();
                    image.StreamSource = mapDataStream;
                    image.EndInit();
                    image.Freeze();

                    imageInfo.ImageSource = image;
                    return imageInfo;
                }

                if (mimeType?.StartsWith("text") ?? false)
                {
                    _wmsLayer.Logger.LogDebug(Encoding.ASCII.GetString(mapSource));
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception exception)
            {
                // Failures are logged and return null, which leaves the previously drawn image on
                // screen.
                _wmsLayer.Logger.LogError(exception, "Error handling WMS request");
            }


            return null;
        }


        private void Render(ImageInfo info)
        {
            if (info == null) return;

            // The new image is drawn at the current position, so the panning shift set by
            // Render(double) is dropped.
            RenderTransform = null;
            try
            {
                using (var imageContext = _imageVisual.RenderOpen())
                {
                    var worldPosition = Map.Projection.WorldToView(info.MapBoundingBox.MinX, info.MapBoundingBox.MaxY);
                    // The position is in view coordinates, while width and height are taken from
                    // the world envelope as they are.
                    var renderSize = new Rect(worldPosition.X, worldPosition.Y, info.MapBoundingBox.Width, info.MapBoundingBox.Height);

                    imageContext.DrawImage(info.ImageSource, renderSize);
	                _renderedImageInfo = info;
	                // Recording the drawn origin lets later pans compute their shift relative to
	                // it.
	                _renderedImageInfo.RenderedOrigin = worldPosition;
                }
            }
            catch (Exception)
            {
                // Catch exceptions which are caused due to close of application
            }
        }
    }
}
