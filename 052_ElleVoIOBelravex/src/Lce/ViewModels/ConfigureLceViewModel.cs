/*
 * Edits a copy of the LCE decoder's configuration. The copy is taken at construction and again
 * after saving or reverting. HasChanges compares it with the decoder's config, and SaveChanges
 * passes it to the decoder and then takes a fresh copy.
 */
using ElleVo.IO.Belravex.Lce.Models;
using ElleVo.IO.Belravex.ViewModels;

namespace ElleVo.IO.Belravex.Lce.ViewModels
{
    internal class ConfigureLceViewModel : ConfigureDecodeStrategyViewModel
    {
        public ConfigureLceViewModel(LceDecodeStrategy decodeStrategy) : base(decodeStrategy)
        {
            DisplayName = "Configure LCE";
            UpdateFromModel();
        }

        public LceDecodeStrategy LceDecodeStrategy =>
            DecodeStrategy as LceDecodeStrategy;

        public LceConfig Config { get; private set; }

        private void UpdateFromModel()
        {
            Config = new LceConfig(LceDecodeStrategy.Config);
            NotifyOfPropertyChange(nameof(UpdateFromModel));
        }

        public override bool HasChanges()
        {
            // LceConfig has no settings, so this compares equal and returns false for the non-null
            // copy.
            return (!Config.Equals(LceDecodeStrategy.Config));
        }

        public override void SaveChanges()
        {
            LceDecodeStrategy.UpdateConfig(Config);
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
