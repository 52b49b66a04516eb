/*
 * Edit dialog for the mirror source that works on a copy of the device's config. Ok pushes the
 * copy to the device only when it differs, while Cancel just closes and drops it.
 */
using System;
using Caliburn.Micro;

namespace ElleVo.IO.MirrorOutput.ViewModels
{
    sealed class ConfigureViewModel : Screen
    {
        #region Constructors

        public ConfigureViewModel(MirrorOutput mirrorOutput)
        {
            DisplayName = "Configure Mirror Output";
            MirrorOutput = mirrorOutput;
            // The option list is taken once here, so devices added while the dialog is open are
            // not listed.
            SourceDeviceOptions = new BindableCollection<Tuple<Guid, string>>(mirrorOutput.AvailableSourceDevices);
        }

        #endregion

        #region Properties

        public MirrorOutput MirrorOutput { get; }

        /// <summary>
        /// Null until OnInitialize runs, so SourceDeviceId must not be read before then.
        /// </summary>
        public MirrorOutputConfig Config { get; private set; }

        public BindableCollection<Tuple<Guid, string>> SourceDeviceOptions { get; }

        public Guid SourceDeviceId
        {
            get => Config.SourceDeviceId;
            set
            {
                Config.SourceDeviceId = value;
                NotifyOfPropertyChange(nameof(SourceDeviceId));
            }
        }

        #endregion

        #region Lifecycle

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            Config = new MirrorOutputConfig(MirrorOutput.Config);
        }

        private void ApplyConfig()
        {
            if (!HasChanges)
            {
                return;
            }
            MirrorOutput.UpdateConfig(Config);
            // The device now holds this Config instance, so a fresh copy keeps further edits off
            // the live config.
            UpdateFromModel();
        }

        private bool HasChanges
        {
            get
            {
                return !Config.Equals(MirrorOutput.Config);
            }
        }

        #endregion

        public void Ok()
        {
            ApplyConfig();
            TryClose();
        }

        public void Cancel()
        {
            TryClose();
        }
    }
}
