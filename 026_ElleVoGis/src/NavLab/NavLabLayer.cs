using System;

namespace ElleVo.Gis.NavLab
{
    /// <summary>
    /// Holds a config and loads its NavLabData from Config.FileName on first access. A changed
    /// config swaps in a fresh Lazy, so the next access rereads the file, and DataChanged tells
    /// listeners about the change.
    /// </summary>
    internal class NavLabLayer
    {
        private Lazy<NavLabData> lazyNavLabData;
        public NavLabLayer(NavLabLayerConfig config)
        {
            Config = config;
            this.lazyNavLabData = new Lazy<NavLabData>(ReadNavLabData);
        }

        public NavLabLayerConfig Config { get; private set; }
        public NavLabData NavLabData => this.lazyNavLabData.Value;

        public event EventHandler<EventArgs> DataChanged;
        public void NotifyImageChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateConfig(NavLabLayerConfig config)
        {
            // An equal config, with the same FileName and base settings, keeps the already loaded
            // data.
            if (Config.Equals(config))
            {
                return;
            }

            Config = config;
            ApplyConfig();
        }

        private void ApplyConfig()
        {
            this.lazyNavLabData = new Lazy<NavLabData>(ReadNavLabData);

            NotifyImageChanged();
        }

        private NavLabData ReadNavLabData()
        {
            return NavLabData.CreateFromFile(Config.FileName);
        }
    }
}
