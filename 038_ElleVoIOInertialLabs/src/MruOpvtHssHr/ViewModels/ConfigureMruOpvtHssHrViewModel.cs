/*
 * Backs the decoder's settings dialog by editing a private copy of its config, so nothing reaches
 * the decoder until SaveChanges. UpdateFromModel takes a fresh copy, reloads the list of
 * geographic systems and selects the one matching the saved code. HasChanges compares the copy
 * with the decoder's config, SaveChanges hands it over through UpdateConfig and then reloads, and
 * RevertChanges only reloads.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Geodetics;
using ElleVo.IO.InertialLabs.MruOpvt.ViewModels;

namespace ElleVo.IO.InertialLabs.MruOpvtHssHr.ViewModels
{
    internal class ConfigureMruOpvtHssHrViewModel : ConfigureDecodeStrategyViewModel
    {
        private IGeographic2DCrs geographicCRS;

        public ConfigureMruOpvtHssHrViewModel(MruOpvtHssHrDecodeStrategy decodeStrategy) 
            : base(decodeStrategy)
        {
            AvailableGeographicCRSs = new BindableCollection<IGeographic2DCrs>();
            UpdateFromModel();
        }

        public MruOpvtHssHrDecodeStrategy MruOpvtHssHrDecodeStrategy => DecodeStrategy as MruOpvtHssHrDecodeStrategy;

        public OpvtHssHrConfig Config { get; private set; }

        /// <summary>
        /// This setter and the one below write straight into the working copy; the decoder sees the
        /// change only after SaveChanges.
        /// </summary>
        public int HeaveRange
        {
            get => Config.HeaveRange;
            set
            {
                if (Config.HeaveRange == value)
                    return;
                Config.HeaveRange = value;
                NotifyOfPropertyChange(nameof(HeaveRange));
            }
        }

        public int SurgeSwayRange
        {
            get => Config.SurgeSwayRange;
            set
            {
                if (Config.SurgeSwayRange == value)
                    return;
                Config.SurgeSwayRange = value;
                NotifyOfPropertyChange(nameof(SurgeSwayRange));
            }
        }

        public BindableCollection<Tuple<VerticalPositionType, string>> VerticalPositionTypes { get; }

        #region AvailableGeographicCRSs

        public BindableCollection<IGeographic2DCrs> AvailableGeographicCRSs { get; set; }

        public IGeographic2DCrs GeographicCRS
        {
            get => geographicCRS;
            set
            {
                // A null selection is ignored, so when UpdateFromModel finds no system matching
                // the saved code, the previous selection and code are kept.
                if (value == null)
                    return;

                geographicCRS = value;
                Config.GeographicCrsCode = value.CrsCode;
                NotifyOfPropertyChange(nameof(GeographicCRS));
            }
        }
        #endregion

        /// <summary>
        /// Raises no change notification, unlike the other settings, so its binding is refreshed
        /// only by the full notification in UpdateFromModel.
        /// </summary>
        public bool UseGpsTime        
        {
            get => Config.UseGpsTime;
            set => Config.UseGpsTime = value;
        }

        private void UpdateFromModel()
        {
            Config = new OpvtHssHrConfig(MruOpvtHssHrDecodeStrategy.Config);

            AvailableGeographicCRSs.Clear();
            AvailableGeographicCRSs.AddRange(Geodesy.Instance.Geographic2DSystems);

            GeographicCRS = AvailableGeographicCRSs
                .FirstOrDefault(i => i.CrsCode == Config.GeographicCrsCode);

            // An empty property name tells the bindings that every property changed, which
            // refreshes all fields after a reload.
            NotifyOfPropertyChange(string.Empty);
        }

        public override bool HasChanges() => !Config.Equals(MruOpvtHssHrDecodeStrategy.Config);

        public override void SaveChanges()
        {
            MruOpvtHssHrDecodeStrategy.UpdateConfig(Config);
            // Reloading after the save makes the working copy equal the decoder's stored config,
            // so HasChanges reports false again.
            UpdateFromModel();
        }

        public override void RevertChanges() => UpdateFromModel();
    }
}
