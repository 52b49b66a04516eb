/*
 * Shows one GeoTiffLayer's image on a map as a single image entity and keeps that entity in step
 * with the layer. It subscribes to ImageChanged and then, on the thread that built it, reapplies
 * opacity, z-order and image. Dispose removes the subscription.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Maps;

namespace ElleVo.Gis.GeoTiff
{
    internal class GeoTiffMapExEntityLayer : MapEntityLayer, IDisposable
    {
        private readonly GeoTiffLayer geoTiffLayer;
        private readonly Dispatcher dispatcher;
        private readonly MapImageSourceEntity mapEntity;

        public GeoTiffMapExEntityLayer(Map map, GeoTiffLayer geoTiffLayer, MapLayer parentLayer = null)
            : base(map, geoTiffLayer.Config.Id, geoTiffLayer.Config.FileName, parentLayer)
        {
            this.geoTiffLayer = geoTiffLayer;
            // Captures the constructing thread's dispatcher; change events are forwarded to it
            // because they can be raised on other threads.
            dispatcher = Dispatcher.CurrentDispatcher;
            // Reading ImageInfo here loads the file on this thread if it is not loaded yet; a
            // failed load passes a null config.
            mapEntity = new MapImageSourceEntity(map, geoTiffLayer.ImageInfo?.ToMapImageSourceConfig(), null)
            {
                UniqueName = new UniqueName(geoTiffLayer.Config.FileName, geoTiffLayer.Config.Id),
                BitmapScalingMode = BitmapScalingMode.NearestNeighbor
            };
            AddVisual(mapEntity);
            SetValue(Panel.ZIndexProperty, geoTiffLayer.Config.SequenceNumber);

            geoTiffLayer.ImageChanged += OnGeoTiffLayerImageChanged;
        }

        private void OnGeoTiffLayerImageChanged(object sender, EventArgs e)
        {
            // Forwards the change to the captured dispatcher through InvokeWithoutBlocking.
            dispatcher.InvokeWithoutBlocking(HandleGeoTiffImageChanged);
        }

        private void HandleGeoTiffImageChanged()
        {
            Opacity = geoTiffLayer.Config.Opacity;
            SetValue(Panel.ZIndexProperty, geoTiffLayer.Config.SequenceNumber);
            // After a config change this read triggers the reload from the new Lazy.
            mapEntity.UpdateConfig(geoTiffLayer.ImageInfo?.ToMapImageSourceConfig());
        }

        public void Dispose()
        {
            // Without this, the GeoTiffLayer's event keeps this map layer reachable.
            geoTiffLayer.ImageChanged -= OnGeoTiffLayerImageChanged;
        }
    }
}
