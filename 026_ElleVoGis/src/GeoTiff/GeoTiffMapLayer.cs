/*
 * Wraps a raster layer config as a GIS layer that can be saved to XML, updated from local or
 * network changes, and turned into map entity layers. It owns one GeoTiffLayer that every entity
 * layer it creates shares. Each new config is pushed into that GeoTiffLayer, so the image reloads
 * and those entity layers refresh.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;
using ElleVo.Maps;

namespace ElleVo.Gis.GeoTiff
{
    internal class GeoTiffMapLayer : GisLayer
    {
        internal const string LayerType = "GeoTiff";
        public const double DefaultOpacity = 0.6;

        private readonly GeoTiffLayer _geoTiffLayer;

        public static GeoTiffMapLayer Create(XElement element)
        {
            var config = GeoTiffLayerConfig.Create(element);
            return new GeoTiffMapLayer(config);
        }

        public GeoTiffMapLayer(GeoTiffLayerConfig config) : base(config)
        {
            // Created once; each call to CreateMapEntityLayer subscribes another view to this same
            // instance.
            _geoTiffLayer = new GeoTiffLayer(Config);
        }

        public override XElement ToXElement(XName name)
        {
            var layerElement = Config.ToXElement(name);
            // Adds a Type attribute that names the layer kind.
            layerElement.Add(new XAttribute("Type", LayerType));
            return layerElement;
        }

        public new GeoTiffLayerConfig Config
        {
            get
            {
                // Null when the base config is of another type.
                return GisLayerConfig as GeoTiffLayerConfig;
            }
            protected set
            {
                GisLayerConfig = value;
            }
        }

        public override MapEntityLayer CreateMapEntityLayer(Map map, MapLayer parentLayer = null)
        {
            try
            {
                // Any failure while building the entity layer is swallowed, and null is returned.
                return new GeoTiffMapExEntityLayer(map, _geoTiffLayer, parentLayer);
            }
            catch (Exception)
            { }

            return null;
        }

        public void UpdateConfig(GeoTiffLayerConfig config, bool isRemoteUpdate = false)
        {
            // Copies the config, so later edits to the caller's instance do not reach this layer.
            Config = new GeoTiffLayerConfig(config);
            ApplyConfig();
            // Local edits mark the layer as updated; remote ones do not.
            IsUpdated = !isRemoteUpdate;
            NotifyConfigChanged();
        }

        private void ApplyConfig()
        {
            _geoTiffLayer.UpdateConfig(Config);
        }

        public override void ApplyNetworkConfigConfig(XElement element, string rowVersion)
        {
            // Runs on the application dispatcher, then applies the parsed config as a remote
            // update that carries the given row version.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                var config = GeoTiffLayerConfig.Create(element);
                config.RowVersion = rowVersion;
                UpdateConfig(config, true);
            });
        }

        public override void Dispose()
        {
        }
    }
}
