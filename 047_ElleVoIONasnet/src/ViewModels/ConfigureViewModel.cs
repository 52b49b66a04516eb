/*
 * An OK/Cancel dialog that edits a copy of a Nasnet device's configuration. UpdateFromModel copies
 * the device Config, selects the matching geographic CRS and rebuilds both report-list view models
 * on that copy. The bindable properties write straight into the copy. HasChanges compares the copy
 * with the device config. SaveChanges passes the copy to Nasnet.UpdateConfig, and RevertChanges
 * discards edits by copying the device config again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Geodetics;

namespace ElleVo.IO.Nasnet.ViewModels
{
    class ConfigureViewModel : SaveableScreen
    {
        private NasnetConfig config;

        public ConfigureViewModel(Nasnet nasnet) : base(DialogButtons.OkCancel)
        {
            DisplayName = "Configure NASNET";
            // A null device is rejected before UpdateFromModel reads its Config.
            this.Nasnet = nasnet ?? throw new ArgumentNullException();
            AvailableGeographicCRSs = new BindableCollection<IGeographic2DCrs>(Geodesy.Instance.Geographic2DSystems);
            UpdateFromModel();
        }
        public Nasnet Nasnet { get; }
        #region Bindable Properties

        public bool UseSentenceTime
        {
            get { return config.UseSentenceTime; }
            set
            {
                if (value == config.UseSentenceTime) return;
                config.UseSentenceTime = value;
                NotifyOfPropertyChange(() => UseSentenceTime);
                NotifyOfPropertyChange(() => UseSentenceTimeNot);
            }
        }

        /// <summary>
        /// Exposes the negation of UseSentenceTime for binding; the setter above raises change
        /// notification for both properties.
        /// </summary>
        public bool UseSentenceTimeNot
        {
            get { return !UseSentenceTime; }
        }

        public string Latency
        {
            get { return config.Latency.ToAgeSecondsString(3); }
            set
            {
                // Text that does not parse is ignored, and the property is not refreshed.
                TimeSpan? lat = value.ParseStringToTimeSpan();
                if (lat != null)
                {
                    // The comparison uses the unclamped value. The stored value is limited to 0–5
                    // seconds, so a parsed 7 s is saved as 5 s.
                    if (lat.Value != config.Latency)
                    {
                        config.Latency = ((TimeSpan)lat).Clamp(TimeSpan.Zero, TimeSpan.FromSeconds(5));
                        NotifyOfPropertyChange(() => Latency);
                    }
                }
            }
        }

        public BindableCollection<IGeographic2DCrs> AvailableGeographicCRSs { get; }

        private IGeographic2DCrs geographicCRS;

        public IGeographic2DCrs GeographicCRS
        {
            get => geographicCRS;
            set
            {
                // A null value is ignored, and config keeps its current CRS code. If no available
                // CRS matches the copied code, the previous selection stays shown while the code
                // is left as it was.
                if (value == null) return;
                geographicCRS = value;
                config.GeographicCrsCode = value.CrsCode;
                NotifyOfPropertyChange(() => GeographicCRS);
            }
        }

        public bool AutoDetectMessages
        {
            get { return config.AutoDetectMessages; }
            set
            {
                if (value == config.AutoDetectMessages)
                    return;

                config.AutoDetectMessages = value;
                NotifyOfPropertyChange(() => AutoDetectMessages);
            }
        }

        private ConfigurePosReportsViewModel _receivePosViewModel;
        public ConfigurePosReportsViewModel ReceivePosViewModel
        {
            get { return _receivePosViewModel; }
            set
            {
                if (Equals(value, _receivePosViewModel)) return;
                _receivePosViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        private ConfigureCrdReportsViewModel _receiveCrdViewModel;
        public ConfigureCrdReportsViewModel ReceiveCrdViewModel
        {
            get { return _receiveCrdViewModel; }
            set
            {
                if (Equals(value, _receiveCrdViewModel)) return;
                _receiveCrdViewModel = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // The copy constructor gives the dialog its own config, so edits don't reach the
            // device until SaveChanges.
            config = new NasnetConfig(Nasnet.Config);
            GeographicCRS = AvailableGeographicCRSs.FirstOrDefault(s => s.CrsCode == config.GeographicCrsCode);

            // Both report view models are rebuilt because they hold a reference to whichever copy
            // was current when they were created.
            ReceivePosViewModel = new ConfigurePosReportsViewModel(config);
            ReceiveCrdViewModel = new ConfigureCrdReportsViewModel(config);

            NotifyOfPropertyChange(nameof(UpdateFromModel));
        }


        public override bool HasChanges()
        {
            // Equality is decided by NasnetConfig.Equals.
            return !config.Equals(Nasnet.Config);
        }

        public override void SaveChanges()
        {
            // After this call the device holds this same object, so later edits in this dialog
            // change the live config directly until UpdateFromModel makes a new copy.
            Nasnet.UpdateConfig(config);
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
