/*
 * Draws a magnetic field sensor's heat map as one image entity on a map layer. Renders start from
 * the sensor's HeatMapChanged event, the image entity's refresh requests, projection changes and,
 * when an interval is given, a timer that renders only when the builder reports a new data
 * version. Each render builds a bitmap for the visible viewport, negating Y on the way in and out,
 * then assigns it to the image entity on the layer's dispatcher.
 */
using System;
using System.Threading.Tasks;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    internal class SensorMapViewModel : MapEntityLayerViewModel
    {
        private readonly MapImageAsyncEntity _imageEntity;
        private readonly Timer? _timer;

        private bool _pending = false;
        /// <summary>
        /// Data version of the last built bitmap, compared by the timer callback to skip unchanged
        /// data.
        /// </summary>
        private long _lastRenderedVersion = 0;

        public SensorMapViewModel(IMagneticFieldSensor magneticFieldSensor, MapEntityLayer entityLayer, ILoggerFactory loggerFactory, 
            TimeSpan? interval = null) : base(entityLayer)
        {
            MagneticFieldSensor = magneticFieldSensor;

            _imageEntity = new MapImageAsyncEntity(entityLayer.Map, null)
            {
                Opacity = 1,
                BitmapScalingMode = BitmapScalingMode.NearestNeighbor,
            };
            _imageEntity.RequestRefresh += OnMapRequestRefresh;
            AddMapEntity(_imageEntity);

            ApplyConfig();
            magneticFieldSensor.HeatMapChanged += OnHeatMapChanged;

            if (interval != null)
            {
                // The interval is kept between 100 ms and 60 s; for example 20 ms becomes 100 ms
                // and 2 minutes becomes 60 s, and the same value serves as first delay and period.
                TimeSpan clampedInterval = MathHelpers.Clamp((TimeSpan)interval, TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(60));
                _timer = new Timer(OnTimerCallback, null, clampedInterval, clampedInterval);
            }
        }

        public IMagneticFieldSensor MagneticFieldSensor { get; }

        public void UpdateConfig(IMagneticFieldSensor magneticFieldSensor)
        {
        }

        private void ApplyConfig()
        {
            try
            {
                entityLayer.LayerName = MagneticFieldSensor.Name;
            }
            catch
            {
            }
        }

        private void OnHeatMapChanged(object? sender, EventArgs e)
        {
            // Task.Run moves bitmap building off the thread that raised the event; the task is
            // discarded, and InvokeRender catches its own exceptions.
            _ = Task.Run(InvokeRender);
        }

        private void OnMapRequestRefresh(object? sender, EventArgs e)
        {
            _ = Task.Run(InvokeRender);
        }

        private void OnTimerCallback(object? state)
        {
            if (_lastRenderedVersion == MagneticFieldSensor.HeatMapBuilder.GetDataVersion())
            {
                return;
            }

            InvokeRender();
        }

        #region IMapEntity

        private (BitmapSource? bitmap, Rect bounds) CreateBitmap()
        {
            Rect cullRect = entityLayer.Map.Viewport.CullRect;
            // An empty cull rect means no visible area, so the caller gets a null image with empty
            // bounds.
            if (cullRect.IsEmpty)
            {
                return (null, Rect.Empty);
            }

            int width = (int)entityLayer.Map.Viewport.ActualWidth;
            int height = (int)entityLayer.Map.Viewport.ActualHeight;
            // The builder is given the Y range negated and swapped, -Bottom as lower and -Top as
            // upper bound; a cull rect from Top 10 to Bottom 30 is requested as -30 to -10.
            DpiScale dpiScale = entityLayer.Map.Viewport.DpiScale;
            (BitmapSource bitmap, Rect bounds, long dataVersion) = MagneticFieldSensor.HeatMapBuilder.RenderToBitmap(
                cullRect.Left, -cullRect.Bottom, cullRect.Right, -cullRect.Top, width, height, entityLayer.Map.Scale, dpiScale);

            _lastRenderedVersion = dataVersion;

            // Negating Y maps the returned bounds back; the two-point Rect constructor orders the
            // corners itself, so builder bounds from -30 to -10 become Top 10, Bottom 30.
            Rect bounds3D = new(new Point(bounds.Left, -bounds.Top), new Point(bounds.Right, -bounds.Bottom));

            return (bitmap, bounds3D);
        }

        public override void HandleProjectionChanged()
        {
            InvokeRender();
        }

        private void InvokeRender()
        {
            // Skips when a bitmap is already being built or the layer is hidden.
            if (_pending || !Visible)
            {
                return;
            }

            try
            {
                _pending = true;

                (BitmapSource? bitmap, Rect bounds) = CreateBitmap();

                EntityLayer.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        _imageEntity.Image = bitmap;
                        _imageEntity.Bounds = bounds;
                        _imageEntity.Render();
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                    finally
                    {
                        _pending = false;
                    }
                });
            }
            catch (Exception)
            {
                // ignore
            }
            finally
            {
                _pending = false;
            }
        }

        public override void Dispose()
        {
            // Unsubscribing stops the sensor and the image entity from starting further renders.
            MagneticFieldSensor.HeatMapChanged -= OnHeatMapChanged;
            _imageEntity.RequestRefresh -= OnMapRequestRefresh;

            // The timer is disposed here, so no new callbacks start after Dispose.
            _timer?.Dispose();
            base.Dispose();
        }

        #endregion

    }
}
