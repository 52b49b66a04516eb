/*
 * Presents a CSV file as a GIS layer. It writes its configuration to XML tagged with the "Csv"
 * type, creates the map layer that draws the data, and passes configuration updates on. The config
 * is kept in the base class's GisLayerConfig and exposed with its proper type through Config. The
 * inner CsvLayer receives each new config so it can reload its data. Network updates are
 * marshalled onto the application dispatcher before they are applied.
 */
namespace ElleVo.Gis.CsvLayer
{
    using Caliburn.Micro;
    using ElleVo.Geodetics;
    using ElleVo.Gis.Layers;
    using ElleVo.Maps;
    using System;
    using System.Windows;
    using System.Xml.Linq;

    internal class CsvGisLayer : GisLayer
    {
        internal const string LayerType = "Csv";
        private readonly CsvLayer _csvLayer;

        public static CsvGisLayer Create(XElement element)
        {
            return new CsvGisLayer(CsvLayerConfig.Create(element));
        }

        public CsvGisLayer(CsvLayerConfig config)
            : base(config)
        {
            // The inner layer gets the same config instance and does not read the file until its
            // data is first requested.
            _csvLayer = new CsvLayer(this.Config);
        }

        public override XElement ToXElement(XName name)
        {
            var element = this.Config.ToXElement(name);
            // The Type attribute is added after the config has serialised itself and marks the
            // element as a "Csv" layer.
            element.Add(new XAttribute("Type", LayerType));

            return element;
        }

        public CsvLayerConfig Config
        {
            get
            {
                // The as-cast returns null if the base config is of some other type.
                return this.GisLayerConfig as CsvLayerConfig;
            }
            protected set
            {
                this.GisLayerConfig = value;
            }
        }

        public override MapEntityLayer CreateMapEntityLayer(Map map, MapLayer parentLayer = null)
        {
            try
            {
                // Building the map layer reads the CSV data. Any exception raised there, including
                // a file read failure, is swallowed and null is returned.
                return new CsvMapExEntityLayer(map, _csvLayer, parentLayer);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void UpdateConfig(CsvLayerConfig config, bool isRemoteUpdate = false)
        {
            // A copy is stored, so later changes to the caller's object do not alter this layer.
            this.Config = new CsvLayerConfig(config);
            this.ApplyConfig();
            // IsUpdated becomes false for changes received over the network and true for local
            // ones.
            this.IsUpdated = !isRemoteUpdate;
            this.NotifyConfigChanged();
        }

        private void ApplyConfig()
        {
            _csvLayer.UpdateConfig(this.Config);
        }

        public override void ApplyNetworkConfigConfig(XElement element, string rowVersion)
        {
            // Invoke blocks the calling thread until the update has run on the application's
            // dispatcher thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var config = CsvLayerConfig.Create(element);
                config.RowVersion = rowVersion;
                this.UpdateConfig(config, isRemoteUpdate: true);
            });
        }
    }
}
