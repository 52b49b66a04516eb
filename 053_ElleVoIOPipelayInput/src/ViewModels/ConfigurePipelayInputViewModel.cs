/*
 * Dialog model that edits its own config object rather than the device's: it builds that object
 * from the device config on creation and initialization, binds three settings to it, and hands it
 * to the device only when saved with changes. Reverting discards edits by building it from the
 * device config again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Caliburn.Micro;

using ElleVo.Common.Helpers;
using Framework = ElleVo.Framework;

namespace ElleVo.IO.PipelayInput.ViewModels
{
    class ConfigurePipelayInputViewModel : Framework.SaveableScreen
    {
        private PipelayInputConfig config;

        public ConfigurePipelayInputViewModel(PipelayInput pipelayInput)  : base(Framework.DialogButtons.OK)
        {
            DisplayName = "Configure Pipelay Input";

            // A null device throws at once, since every property reads from its config.
            PipelayInput = pipelayInput ?? throw new ArgumentNullException();
            UpdateFromModel();

        }

        public PipelayInput PipelayInput { get; }

        public bool UseMessageTime
        {
            get => config.UseMessageTime;
            set
            {
                config.UseMessageTime = value;
                NotifyOfPropertyChange(nameof(UseMessageTime));
            }
        }

        /// <summary>
        /// Lists every value of the version enum, so each version member appears as a choice in the
        /// dialog.
        /// </summary>
        public IEnumerable<PipelayInputConfigVersion> AvailableVersions => ((PipelayInputConfigVersion[])Enum.GetValues(typeof(PipelayInputConfigVersion))).Cast<PipelayInputConfigVersion>();

        public PipelayInputConfigVersion Version
        {
            get => config.Version;
            set
            {
                config.Version = value;
                NotifyOfPropertyChange(nameof(Version));
            }
        }

        public TimeSpan Latency
        {
            get => config.Latency;
            set
            {
                config.Latency = value;
                NotifyOfPropertyChange(nameof(Latency));
            }
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // Builds a new config object from the device's, then Refresh raises change
            // notification for all properties so the view rebinds.
            config = new PipelayInputConfig(this.PipelayInput.Config);
            Refresh();
        }

        public override bool HasChanges()
        {
            // Compares with the config's Equals, so edits that restore the original values count
            // as no change.
            return !config.Equals(this.PipelayInput.Config);
        }

        public override void SaveChanges()
        {
            if (!config.Equals(this.PipelayInput.Config))
            {
                this.PipelayInput.UpdateConfig(config);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }


    }
}
