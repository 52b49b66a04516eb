/*
 * Adapts a WMS source to the map's `GisLayer` model. The layer is built from saved XML, its config
 * is written back as XML tagged with the WMS type, and it creates the map view model that draws
 * it. Config changes, whether local or received over the network, are copied and pushed into the
 * `WmsSource` so that later map requests use them, and then listeners are notified.
 */
using ElleVo.Gis.Layers;
using ElleVo.Gis.Wms.ViewModels;
using ElleVo.Maps;
using Microsoft.Extensions.Logging;
using System;
using System.Xml.Linq;
using BruTile.Wms;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Gis.Wms.Models;
using static ElleVo.Common.Extensions.DispatcherExtensions;
using System.Windows;

namespace ElleVo.Gis.Wms.Models
{
    internal class WmsLayer : GisLayer
    {

        internal const string LayerType = "WMS";

        /// <summary>
        /// When the saved config has no format options, the method tries to fill them and the layer
        /// tree from the "Capabilities" element value, which is passed to `XDocument.Load`. Any
        /// failure there is swallowed, and the layer is created from the saved config alone.
        /// </summary>
        public static async Task<WmsLayer> CreateAsync(XElement element, ILoggerFactory loggerFactory)
        {
            var config = WmsLayerConfig.Create(element);
            if (config.FormatOptions.Length == 0)
            {
                try
                {
                    string capaUrl = (string)element.Element("Capabilities");
                    if (capaUrl != null)
                    {
                        var wmsCapabilities = new WmsCapabilities(XDocument.Load(capaUrl));
                        config.FormatOptions = wmsCapabilities.Capability.Request.GetMap
                            .Format.Where(i => i.StartsWith("image")).ToArray();
                        config.LayerInfo = LayerInfo.Create(
                            wmsCapabilities.Capability.Layer);
                    }
                }
                catch
                {
                }
            }
            var wmsSource = await WmsSource.CreateAsync(config);
            return new WmsLayer(wmsSource, loggerFactory);
        }

        /// <summary>
        /// The base class and the source receive the same config object, so until the first update
        /// both see one instance.
        /// </summary>
        public WmsLayer(WmsSource wmsSource, ILoggerFactory loggerFactory)
            : base(wmsSource.Config)
        {
            WmsSource = wmsSource;
            Logger = loggerFactory.CreateLogger<WmsLayer>();
        }

        public override XElement ToXElement(XName name)
        {
            // The "Type" attribute marks the element as a WMS layer.
            var xml = Config.ToXElement(name);
            xml.Add(new XAttribute("Type", LayerType));
            return xml;
        }

        public WmsLayerConfig Config
        {
            // Yields null when the base config is not a `WmsLayerConfig`.
            get => GisLayerConfig as WmsLayerConfig;
            protected set => GisLayerConfig = value;
        }

        public WmsSource WmsSource { get; }

        public Microsoft.Extensions.Logging.ILogger Logger { get; }

        /// <summary>
        /// Returns null instead of throwing if the view model cannot be built.
        /// </summary>
        public override MapEntityLayer? CreateMapEntityLayer(Map map, MapLayer parentLayer = null)
        {
            try
            {
                var viewModel = 
                    new WmsMapEntityLayer(map, this, parentLayer);
                return viewModel;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The incoming config is copied, so later changes by the caller do not reach this layer.
        /// `IsUpdated` is set only for local edits, and it is cleared for updates that came over
        /// the network.
        /// </summary>
        public void UpdateConfig(WmsLayerConfig config, bool isRemoteUpdate = false)
        {
            Config = new WmsLayerConfig(config);
            ApplyConfig();
            IsUpdated = !isRemoteUpdate;
            NotifyConfigChanged();
        }

        private void ApplyConfig()
        {
            WmsSource.UpdateConfig(Config);
        }

        public override void ApplyNetworkConfigConfig(XElement element, string rowVersion)
        {
            // Runs on the UI dispatcher without waiting, so the config is replaced and listeners
            // are notified on the UI thread after this method has returned.
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                var wmsLayerConfig = WmsLayerConfig.Create(element);
                Config = wmsLayerConfig;
                Config.RowVersion = rowVersion;
                this.UpdateConfig(Config, isRemoteUpdate: true);

            });
        }

    }

}
