/*
 * Dialog screen that edits a working copy of the device configuration and hosts the current decode
 * strategy's own settings screen. ApplyConfig pushes the working copy to the device and then
 * reloads both, so a changed message type brings in the new strategy's screen. Ok and Apply save
 * only the strategy screen's edits and raise the device's change notification.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;

namespace ElleVo.IO.Rov.Lanbedex.ViewModels
{
    internal class ConfigureViewModel : Screen
    {
        #region Fields

        private ConfigureDecodeStrategyViewModel decodeStrategyViewModel;

        #endregion

        #region Constructors

        public ConfigureViewModel(LanbedexDevice device)
        {
            DisplayName = "Configure LANBEDEX";
            Device = device;
            MessageTypeOptions = new BindableCollection<Tuple<MessageDataType, string>>(LanbedexConfig.MessageTypeOptions);
        }

        #endregion Constructor

        #region Properties

        public LanbedexDevice Device { get; }

        public LanbedexConfig Config { get; private set; }

        public BindableCollection<Tuple<MessageDataType, string>> MessageTypeOptions { get; }

        public MessageDataType SelectedMessageType
        {
            get => Config.MessageDataType;
            set
            {
                Config.MessageDataType = value;
                // Only CanApplyConfig is re-notified, since it compares the working copy with the
                // device's config.
                NotifyOfPropertyChange(nameof(CanApplyConfig));
            }
        }

        public ConfigureDecodeStrategyViewModel DecodeStrategyViewModel
        {
            get => decodeStrategyViewModel;
            set
            {
                decodeStrategyViewModel = value;
                NotifyOfPropertyChange(nameof(DecodeStrategyViewModel));
            }
        }

        #endregion

        #region Methods

        protected override void OnInitialize()
        {
            this.UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            Config = new LanbedexConfig(Device.Config);
            // Device.DecodeStrategy is used without a null check, so this needs a device that
            // currently has a strategy.
            DecodeStrategyViewModel = Device.DecodeStrategy.CreateConfigureViewModel();
        }

        public void ApplyConfig()
        {
            Device.UpdateConfig(Config);
            // Reloading replaces both the working copy and the strategy screen, so edits left
            // unsaved in the old strategy screen are discarded.
            UpdateFromModel();
        }

        public bool CanApplyConfig => !Config.Equals(Device.Config);

        public void Ok()
        {
            // Ok saves only the strategy screen; a message type change not yet applied through
            // ApplyConfig is not sent to the device.
            if (DecodeStrategyViewModel.HasChanges())
            {
                DecodeStrategyViewModel.SaveChanges();
                Device.NotifyConfigurationChanged();
            }
            TryClose();
        }

        public void Apply()
        {
            if (!DecodeStrategyViewModel.HasChanges())
            {
                return;
            }
            DecodeStrategyViewModel.SaveChanges();
            Device.NotifyConfigurationChanged();
        }

        public void Cancel()
        {
            TryClose();
        }

        #endregion

    }
}
