/*
 * Wraps a NavLabLayer as a GIS layer. A config from XML, a local edit or a network update is
 * copied, stored in the base config slot and pushed to the NavLabLayer. The NavLabLayer reloads
 * its data only when the new config differs from its current one.
 */
using ElleVo.Gis.Layers;
using ElleVo.Maps;
using System;
using System.Xml.Linq;

namespace ElleVo.Gis.NavLab
{
    internal class NavLabGisLayer : GisLayer
    {
        internal const string LayerType = "NavLab";

        private readonly NavLabLayer _navLabLayer;

        public static NavLabGisLayer Create(XElement element) => new NavLabGisLayer(NavLabLayerConfig.Create(element));

        public NavLabGisLayer(NavLabLayerConfig config) : base(config)
        {
            // Config must be set before the NavLabLayer is built. The following ApplyConfig passes
            // that same instance, so the inner layer sees no change and does not reload.
            Config = config;
            this._navLabLayer = new NavLabLayer(Config);

            ApplyConfig();
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = Config.ToXElement(name);

            element.Add(new XAttribute(nameof(Type), LayerType));

            return element;
        }

        public NavLabLayerConfig Config
        {
            get { return GisLayerConfig as NavLabLayerConfig; }
            protected set { GisLayerConfig = value; }
        }

        public override MapEntityLayer CreateMapEntityLayer(Map map, MapLayer parentLayer = null)
        {
            try
            {
                return new NavLabMapExEntityLayer(map, this._navLabLayer, parentLayer);
            }
            catch (Exception)
            {
                // Any failure while building the map layer yields null, so callers must handle a
                // missing layer.
                return null;
            }
        }

        public void UpdateConfig(NavLabLayerConfig config, bool isRemoteUpdate = false)
        {
            Config = new NavLabLayerConfig(config);
            ApplyConfig();

            // Local edits are flagged as updated; updates from the network are not.
            IsUpdated = !isRemoteUpdate;

            NotifyConfigChanged();
        }

        private void ApplyConfig()
        {
            this._navLabLayer.UpdateConfig(Config);
        }

        public override void ApplyNetworkConfigConfig(XElement element, string rowVersion)
        {
            // Invoke blocks the calling thread until the parse and update have run on the UI
            // thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                NavLabLayerConfig layerConfig = NavLabLayerConfig.Create(element);

                layerConfig.RowVersion = rowVersion;

                UpdateConfig(layerConfig, true);
            });
        }
    }
}
