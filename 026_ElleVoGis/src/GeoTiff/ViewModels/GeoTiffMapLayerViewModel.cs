/*
 * Edits an existing GeoTIFF map layer through a working copy of its config. Activation, revert and
 * any config change reported by the layer each rebuild the copy and a fresh config view model.
 * Changes are found by comparing the copy with the layer's current config, and saving hands the
 * layer another copy.
 */
namespace ElleVo.Gis.GeoTiff.ViewModels
{
    using Caliburn.Micro;
    using ElleVo.Framework;
    using ElleVo.Gis.ViewModels;
    using System;

    internal class GeoTiffMapLayerViewModel : GisLayerViewModel
    {
        private GeoTiffLayerConfig _config;

        public GeoTiffMapLayerViewModel(GeoTiffMapLayer layer)
            : base(layer)
        {
        }

        public GeoTiffMapLayer GeoTiffMapLayer => this.Layer as GeoTiffMapLayer;
        public GeoTiffLayerConfigViewModel ConfigViewModel { get; private set; }

        protected override void OnActivate()
        {
            this.UpdateFromModel();

            base.OnActivate();
        }

        private void UpdateFromModel()
        {
            // Copying keeps edits made in the config view model away from the layer until
            // SaveChanges.
            _config = new GeoTiffLayerConfig(this.GeoTiffMapLayer.Config);

            this.ConfigViewModel = new GeoTiffLayerConfigViewModel(_config);
            this.NotifyOfPropertyChange(nameof(this.ConfigViewModel));
        }

        public override bool HasChanges()
        {
            // _config is null until the screen is first activated, so calling this earlier throws
            // NullReferenceException.
            return !_config.Equals(this.GeoTiffMapLayer.Config);
        }

        public override void SaveChanges()
        {
            // Another copy is passed, so later edits to the working copy do not change the layer's
            // stored config.
            this.GeoTiffMapLayer.UpdateConfig(new GeoTiffLayerConfig(_config), false);
        }

        public sealed override void RevertChanges()
        {
            this.UpdateFromModel();
        }

        protected override void HandleLayerConfigChanged()
        {
            // A config change arriving from elsewhere discards any unsaved edits in this screen.
            this.RevertChanges();
        }
    }
}
