/*
 * Lets the user edit the CDE correction settings on a private copy of the decoder's Config. The
 * properties read and write that copy, and HasChanges compares it by value with the decoder's
 * current Config. SaveChanges hands the copy to UpdateConfig, and both saving and reverting reload
 * a fresh copy.
 */
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.IO.Belravex.Cde.Models;
using ElleVo.IO.Belravex.ViewModels;

namespace ElleVo.IO.Belravex.Cde.ViewModels
{
    internal class ConfigureCdeViewModel : ConfigureDecodeStrategyViewModel
    {
        #region Constructor

        public ConfigureCdeViewModel(CdeDecodeStrategy decodeStrategy) : base(decodeStrategy)
        {
            DisplayName = "Configure CDE";
            UpdateFromModel();
        }

        #endregion

        public CdeDecodeStrategy CdeDecodeStrategy => DecodeStrategy as CdeDecodeStrategy;

        #region Properties

        public CdeConfig Config { get; private set; }

        public Length Cable1CMinusO
        {
            get => Config.Cable1CMinusO;
            set => Config.Cable1CMinusO = value;
        }

        public double Cable1Scalar
        {
            get => Config.Cable1Scalar;
            set => Config.Cable1Scalar = value;
        }

        public Length Cable2CMinusO
        {
            get => Config.Cable2CMinusO;
            set => Config.Cable2CMinusO = value;
        }

        public double Cable2Scalar
        {
            get => Config.Cable2Scalar;
            set => Config.Cable2Scalar = value;
        }

        #endregion

        #region Methods

        private void UpdateFromModel()
        {
            Config = new CdeConfig(CdeDecodeStrategy.Config);
            // An empty property name tells bindings that every property changed, so all four
            // fields refresh from the new copy.
            NotifyOfPropertyChange(string.Empty);
        }

        public override bool HasChanges()
        {
            return !Config.Equals(CdeDecodeStrategy.Config);
        }

        public override void SaveChanges()
        {
            CdeDecodeStrategy.UpdateConfig(Config);
            // Reloading takes a new copy of the stored config, so HasChanges returns false
            // straight after a save.
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        #endregion
    }
}
