/*
 * Backs a saveable dialog for a LocalObservationDistributor's settings. UpdateFromModel builds a
 * LocalConfig from the distributor's current one, and bindable name, enabled and minimum sample
 * interval properties edit it. HasChanges compares it with the distributor's config. Save passes
 * it to UpdateConfig and reloads, while revert only reloads.
 */
using ElleVo.Common.Time;
using ElleVo.ConnectionService.ObservationDistributor.Models;
using ElleVo.Framework;
using System;

namespace ElleVo.ConnectionService.ObservationDistributor.ViewModels
{
    internal class LocalObservationDistributorConfigViewModel : SaveableScreen
    {
        private readonly LocalObservationDistributor localObservationDistributor;

        public LocalObservationDistributorConfigViewModel(LocalObservationDistributor localObservationDistributor, DialogButtons dialogButtons):base(dialogButtons)
        {
            this.localObservationDistributor = localObservationDistributor;
            UpdateFromModel();
        }

        public LocalConfig LocalConfig { get; private set; }

        public ConfigViewModel ConfigViewModel { get; private set; }

        public string Name
        {
            get => LocalConfig.BaseConfig.Name;
            set
            {
                if (LocalConfig.BaseConfig.Name == value)
                    return;

                LocalConfig.BaseConfig.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public bool IsEnabled
        {
            get => LocalConfig.IsEnabled;
            set
            {
                if (LocalConfig.IsEnabled == value)
                    return;

                LocalConfig.IsEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public string MinSampleInterval
        {
            get => LocalConfig.MinSampleInterval.ToAgeString();
            set
            {
                // Text that doesn't parse to a TimeSpan is ignored, so the old interval stays and
                // no notification is raised.
                if (value.ParseStringToTimeSpan() is TimeSpan timeSpan)
                {
                    LocalConfig.MinSampleInterval = timeSpan;
                    NotifyOfPropertyChange(nameof(MinSampleInterval));
                }
            }
        }

        public void UpdateFromModel()
        {
            // The properties edit this new LocalConfig. ConfigViewModel is rebuilt over its
            // BaseConfig so that data source choices land in the same object, and every bound
            // property is then notified.
            LocalConfig = new LocalConfig(localObservationDistributor.LocalConfig);
            ConfigViewModel = new ConfigViewModel(LocalConfig.BaseConfig);
            NotifyOfPropertyChange(nameof(ConfigViewModel));
            NotifyOfPropertyChange(nameof(LocalConfig));
            NotifyOfPropertyChange(nameof(Name));
            NotifyOfPropertyChange(nameof(IsEnabled));
            NotifyOfPropertyChange(nameof(MinSampleInterval));
        }

        public override bool HasChanges()
        {
            // Depends on LocalConfig.Equals to tell whether the edited config differs from the
            // distributor's current one.
            return !LocalConfig.Equals(localObservationDistributor.LocalConfig);
        }

        public override void SaveChanges()
        {
            localObservationDistributor.UpdateConfig(LocalConfig);
            // Reloading after saving rebuilds the edited object from what the distributor now
            // holds, so HasChanges compares against the saved state.
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
