/*
 * Holds a CSV layer's configuration and loads its data lazily, reading the file on the first
 * access to CsvData. A changed config replaces the Lazy so that the next access reads the file
 * again, and DataChanged is then raised for listeners.
 */
namespace ElleVo.Gis.CsvLayer
{
    using System;
    using System.Windows;

    internal class CsvLayer
    {
        private Lazy<CsvData> _lazyCsvData;

        public CsvLayer(CsvLayerConfig config)
        {
            this.Config = config;
            _lazyCsvData = new Lazy<CsvData>(ReadCsvData);
        }

        public CsvLayerConfig Config { get; private set; }

        public CsvData CsvData => _lazyCsvData.Value;

        public event EventHandler<EventArgs> DataChanged;

        public void NotifyImageChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateConfig(CsvLayerConfig config)
        {
            // A config that is equal under CsvLayerConfig.Equals causes no reload and no event.
            if (this.Config.Equals(config))
            {
                return;
            }

            this.Config = config;
            this.ApplyConfig();
        }

        private void ApplyConfig()
        {
            // Only the loader is replaced here; the file is read when a DataChanged handler or
            // another caller next reads CsvData.
            _lazyCsvData = new Lazy<CsvData>(ReadCsvData);
            this.NotifyImageChanged();
        }

        private CsvData ReadCsvData()
        {
            // A default ParsingConfig is created on each load, so column positions do not come
            // from the layer config.
            ParsingConfig parsingConfig = new ParsingConfig();
            return CsvData.CreateFromFile(this.Config.FileName, parsingConfig);
        }
    }
}
