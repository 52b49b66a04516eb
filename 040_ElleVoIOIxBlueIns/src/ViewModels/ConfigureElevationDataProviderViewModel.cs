/*
 * Edits an ElevationDataProvider's elevation data source, latency, accuracy-override flag and
 * elevation standard deviation through local copies. The constructor loads the copies from the
 * provider, and the setters clamp latency and standard deviation to the provider's limits.
 * HasChanges compares the copies with the provider, SaveChanges writes them back, and
 * RevertChanges reloads them.
 */
namespace ElleVo.IO.IxBlueIns.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Threading;

    using ElleVo.Common.Helpers;
    using ElleVo.Common.Time;
    using ElleVo.Common.Units;
    using ElleVo.Framework;
    using ElleVo.IO.IxBlueIns.Models;
    using ElleVo.NavViewCore.Observations;

    internal class ConfigureElevationDataProviderViewModel : ConfigureDataProviderViewModel
    {
        private readonly ElevationDataProvider elevationDataProvider;
        private DataSource<ElevationObservation> elevationDataSource;
        private TimeSpan latency;
        private bool overrideAccuracy;
        private Length elevationStdDev;

        /// <summary>
        /// Throws ArgumentNullException when no provider is given, because every other member reads
        /// or writes it.
        /// </summary>
        public ConfigureElevationDataProviderViewModel(ElevationDataProvider elevationDataProvider)
        {
            if (elevationDataProvider == null)
            {
                throw new ArgumentNullException();
            }

            this.elevationDataProvider = elevationDataProvider;
            this.UpdateFromModel(elevationDataProvider);
        }

        /// <summary>
        /// Offers every registered elevation source. There is no None entry in this list.
        /// </summary>
        public IEnumerable<DataSource> ElevationDataSources => RealTimeObservationService.Instance.AllDataSourcesOfType<ElevationObservation>();

        public DataSource ElevationDataSource
        {
            get => this.elevationDataSource;
            set
            {
                if (this.elevationDataSource != value)
                {
                    this.elevationDataSource = value as DataSource<ElevationObservation>;
                    this.NotifyOfPropertyChange(nameof(this.ElevationDataSource));
                }
            }
        }

        /// <summary>
        /// Latency is shown and edited as text. Input that ParseStringToTimeSpan cannot parse is
        /// ignored, and the old value stays. A parsed value is clamped to MinLatancy..MaxLatency,
        /// but the change check runs before clamping. So if the field already holds MaxLatency and
        /// a larger value is typed, the field stays at MaxLatency, a notification is still raised,
        /// and the text is reset to the clamped value.
        /// </summary>
        public string Latency
        {
            get => this.latency.ToAgeSecondsString();
            set
            {
                var parsedValue = value.ParseStringToTimeSpan();
                if (parsedValue.HasValue)
                {
                    if (parsedValue != this.latency)
                    {
                        this.latency = parsedValue.Value.Clamp(ElevationDataProvider.MinLatancy, ElevationDataProvider.MaxLatency);
                        // The notification is queued on the current thread's dispatcher, so it is
                        // raised after the setter has returned rather than inside it.
                        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {
                            this.NotifyOfPropertyChange(nameof(this.Latency));
                        }));
                    }
                }
            }
        }

        public bool OverrideAccuracy
        {
            get => this.overrideAccuracy;
            set
            {
                if (this.overrideAccuracy != value)
                {
                    this.overrideAccuracy = value;
                    this.NotifyOfPropertyChange(nameof(this.OverrideAccuracy));
                }
            }
        }

        public Length ElevationStdDev
        {
            get => this.elevationStdDev;
            set
            {
                if (this.elevationStdDev != value)
                {
                    // Clamped to MinStdDev..MaxStdDev in the same way as Latency, with the
                    // inequality check again made before clamping.
                    this.elevationStdDev = value.Clamp(ElevationDataProvider.MinStdDev, ElevationDataProvider.MaxStdDev);
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        this.NotifyOfPropertyChange(nameof(this.ElevationStdDev));
                    }));
                }
            }
        }

        /// <summary>
        /// Latency goes straight into the field, skipping the string setter's parse and clamp, so
        /// the model's value is taken as is and its notification is raised explicitly here. The
        /// other three values go through their setters and notify only when they change.
        /// </summary>
        public void UpdateFromModel(ElevationDataProvider item)
        {
            this.ElevationDataSource = item.ElevationDataSource;
            this.latency = item.Latency;
            this.NotifyOfPropertyChange(() => this.Latency);
            this.OverrideAccuracy = item.OverrideAccuracy;
            this.ElevationStdDev = item.ElevationStdDev;
        }

        public override bool HasChanges() => this.elevationDataProvider.ElevationDataSource != this.elevationDataSource ||
                                             this.elevationDataProvider.Latency != this.latency ||
                                             this.elevationDataProvider.OverrideAccuracy != this.OverrideAccuracy ||
                                             this.elevationDataProvider.ElevationStdDev != this.ElevationStdDev;

        public override void SaveChanges()
        {
            this.elevationDataProvider.ElevationDataSource = this.elevationDataSource;
            this.elevationDataProvider.Latency = this.latency;
            this.elevationDataProvider.OverrideAccuracy = this.OverrideAccuracy;
            this.elevationDataProvider.ElevationStdDev = this.ElevationStdDev;
        }

        /// <summary>
        /// Reloads only when something differs, so reverting an unchanged dialog raises no
        /// notifications.
        /// </summary>
        public override void RevertChanges()
        {
            if (this.HasChanges())
            {
                this.UpdateFromModel(this.elevationDataProvider);
            }
        }
    }
}
