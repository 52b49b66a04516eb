/*
 * Backs a saveable dialog for a RemoteObservationDistributor in which only the enabled flag can be
 * edited and the name is read-only. UpdateFromModel builds a RemoteConfig from the distributor's
 * current one and IsEnabled edits it. HasChanges compares it using Equals. Save passes it to
 * UpdateConfig and reloads, while revert only reloads.
 */
using ElleVo.ConnectionService.ObservationDistributor.Models;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.ObservationDistributor.ViewModels
{
    internal class RemoteObservationDistributorConfigViewModel : SaveableScreen
    {
        private readonly RemoteObservationDistributor remoteObservationDistributor;

        public RemoteObservationDistributorConfigViewModel(RemoteObservationDistributor remoteObservationDistributor, DialogButtons dialogButtons):base(dialogButtons)
        {
            this.remoteObservationDistributor = remoteObservationDistributor;
            UpdateFromModel();
        }

        public RemoteConfig RemoteConfig { get; private set; }

        /// <summary>
        /// Has no setter, so its change notification comes only from UpdateFromModel.
        /// </summary>
        public string Name => RemoteConfig.BaseConfig.Name;

        public bool IsEnabled
        {
            get => RemoteConfig.IsEnabled;
            set
            {
                // Setting the current value again returns early and raises no notification.
                if (RemoteConfig.IsEnabled == value)
                    return;

                RemoteConfig.IsEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public void UpdateFromModel()
        {
            // Each call replaces RemoteConfig, discarding unsaved edits to the enabled flag.
            RemoteConfig = new RemoteConfig(remoteObservationDistributor.RemoteConfig);
            NotifyOfPropertyChange(nameof(RemoteConfig));
            NotifyOfPropertyChange(nameof(Name));
            NotifyOfPropertyChange(nameof(IsEnabled));
        }

        public override bool HasChanges()
        {
            // Depends on RemoteConfig.Equals to tell whether the edited config differs from the
            // distributor's current one.
            return !RemoteConfig.Equals(remoteObservationDistributor.RemoteConfig);
        }

        public override void SaveChanges()
        {
            remoteObservationDistributor.UpdateConfig(RemoteConfig);
            // Reloading after saving makes the edited object match the distributor again, so
            // HasChanges reports no changes until the next edit.
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
