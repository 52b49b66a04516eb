/*
 * Configuration dialog that edits a copy of the device config along with a decode-strategy view
 * model. ApplyConfig pushes a changed message type to the device, then reloads both from the
 * device, because the strategy and its settings may have been replaced. Ok and Apply save only the
 * changes in the decode-strategy view model.
 */
using System;
using Caliburn.Micro;
using ElleVo.IO.InertialLabs.MruOpvt.ViewModels;

namespace ElleVo.IO.InertialLabs.ViewModels
{ 
    internal class ConfigureViewModel : Screen
    {
        public ConfigureViewModel(InertialLabsMru inertialLabsMru)
        {
            DisplayName = "Configure Inertial Labs MRU";
            InertialLabsMru = inertialLabsMru;
            MessageTypeOptions = new BindableCollection<Tuple<MessageDataType, string>>(InertialLabsMru.MessageTypeOptions);
        }

        public InertialLabsMru InertialLabsMru { get; }

        public InertialLabsMruConfig Config { get; private set; }

        public BindableCollection<Tuple<MessageDataType, string>> MessageTypeOptions { get; }

        public MessageDataType SelectedMessageType
        {
            get => Config.MessageDataType;
            // Edits only the working copy; CanApplyConfig is raised again so the apply action is
            // re-enabled or disabled.
            set { Config.MessageDataType = value; NotifyOfPropertyChange(nameof(CanApplyConfig));}
        }

        public ConfigureDecodeStrategyViewModel DecodeStrategyViewModel { get; set; }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            Config = new InertialLabsMruConfig(InertialLabsMru.Config);
            // Rebuilt from the device's current strategy, which is a different object after a
            // message type change.
            DecodeStrategyViewModel = InertialLabsMru.DecodeStrategy.CreateConfigureViewModel();
            Refresh();
        }

        public void ApplyConfig()
        {
            InertialLabsMru.UpdateConfig(Config);
            // The notification is sent even when UpdateConfig found nothing to change.
            InertialLabsMru.NotifyConfigurationChanged();
            UpdateFromModel();
        }

        /// <summary>
        /// True while the working copy's message type differs from the device's.
        /// </summary>
        public bool CanApplyConfig => !Config.Equals(InertialLabsMru.Config);

        public void Ok()
        {
            if (DecodeStrategyViewModel.HasChanges())
            {
                DecodeStrategyViewModel.SaveChanges();
                InertialLabsMru.NotifyConfigurationChanged();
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
            InertialLabsMru.NotifyConfigurationChanged();
        }

        public void Cancel()
        {
            TryClose();
        }
        
    }
}
