/*
 * Backs the device configuration dialog. On initialisation it copies the device's format setting
 * and asks the active decoder for its settings view model. The format picker edits the copy, and
 * ApplyConfig passes it to the device, which may swap decoders, then rebuilds both from the
 * device. Ok and Apply save only decoder settings, and only when they differ, then notify the
 * device; Cancel closes without saving.
 */
using Caliburn.Micro;
using System;

namespace ElleVo.IO.Belravex.ViewModels
{
    internal class ConfigureViewModel : Screen
    {
        public ConfigureViewModel(BelravexDevice device)
        {
            DisplayName = "Configure Belravex";
            Device = device;
            MessageTypeOptions = new BindableCollection<Tuple<MessageDataType, string>>(BelravexConfig.MessageTypeOptions);
        }

        public BelravexDevice Device { get; }
        public BelravexConfig Config { get; private set; }
        public BindableCollection<Tuple<MessageDataType, string>> MessageTypeOptions { get; }

        public MessageDataType SelectedMessageType
        {
            get => Config.MessageDataType;
            set
            {
                Config.MessageDataType = value;
                // CanApplyConfig depends on the edited copy, so its binding is told to re-query.
                NotifyOfPropertyChange(nameof(CanApplyConfig));
            }
        }

        ConfigureDecodeStrategyViewModel decodeStrategyViewModel;
        public ConfigureDecodeStrategyViewModel DecodeStrategyViewModel
        {
            get => decodeStrategyViewModel;
            set
            {
                decodeStrategyViewModel = value;
                NotifyOfPropertyChange(nameof(DecodeStrategyViewModel));
            }
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        void UpdateFromModel()
        {
            Config = new BelravexConfig(Device.Config);
            // After a format change this picks up the new decoder's settings page.
            DecodeStrategyViewModel = Device.DecodeStrategy.CreateConfigureViewModel();
        }

        public void ApplyConfig()
        {
            Device.UpdateConfig(Config);
            UpdateFromModel();
        }

        /// <summary>
        /// This compares the edited copy with the device's current config.
        /// </summary>
        public bool CanApplyConfig => !Config.Equals(Device.Config);

        public void Ok()
        {
            if (DecodeStrategyViewModel.HasChanges())
            {
                DecodeStrategyViewModel.SaveChanges();
                Device.NotifyConfigurationChanged();
            }

            // Ok doesn't call ApplyConfig, so a format picked but not applied is dropped when the
            // dialog closes.
            TryClose();
        }

        public void Apply()
        {
            if (!DecodeStrategyViewModel.HasChanges()) return;

            DecodeStrategyViewModel.SaveChanges();
            Device.NotifyConfigurationChanged();
        }

        public void Cancel()
        {
            TryClose();
        }
    }
}
