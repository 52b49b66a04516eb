/*
 * Configuration dialog for the seabed elevation calculation. On initialize it copies the
 * calculation's config, so edits change only that copy, and binds the name, the chosen body state
 * data source and an altitude provider editor to it. SaveChanges hands a further copy to the
 * calculation and raises its ConfigChanged; RevertChanges rebuilds everything from the
 * calculation's current config. Only supervisors get an editable dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Calculations.SeabedElevation.Models;

namespace ElleVo.Calculations.SeabedElevation.ViewModels
{
    #region ConfigureSeabedElevationCalculationViewModel

    internal class ConfigureSeabedElevationCalculationViewModel : SaveableScreen
    {
        private readonly SeabedElevationCalculation calculation;
        private ObservationDataProviderExConfigViewModel<DistanceObservation, Length> distanceProviderConfig;
        private string name;
        private bool isReadOnly;
        private BodyStateDataSource sensorPositionDataSource;

        public ConfigureSeabedElevationCalculationViewModel(SeabedElevationCalculation calculation, DialogButtons buttons)
            : base(buttons)
        {
            this.calculation = calculation;
            // Non-supervisors start read-only; IsEnabled is the inverse of this flag.
            this.isReadOnly = !Security.IsSupervisor;
        }

        public ObservationDataProviderExConfigViewModel<DistanceObservation, Length> DistanceProviderConfig
        {
            get => distanceProviderConfig;
            set
            {
                if (Equals(value, distanceProviderConfig))
                    return;

                distanceProviderConfig = value;
                NotifyOfPropertyChange(nameof(DistanceProviderConfig));
            }
        }

        /// <summary>
        /// A blank or whitespace name is shown but not written into Config, so the config keeps its
        /// last usable name. Config must already be set, which UpdateFromModel does first.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                if (value != name)
                {
                    name = value;

                    if (!string.IsNullOrWhiteSpace(name))
                        Config.Name = name;

                    NotifyOfPropertyChange(nameof(Name));
                }
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    NotifyOfPropertyChange(nameof(IsReadOnly));
                    // IsEnabled is derived from isReadOnly, so its binding is told to refresh as
                    // well.
                    NotifyOfPropertyChange(nameof(IsEnabled));
                }
            }
        }

        public bool IsEnabled => !isReadOnly;

        public SeabedElevationConfig Config { get; private set; }

        /// <summary>
        /// Offers every BodyStateDataSource currently known to the real-time observation service.
        /// </summary>
        public IEnumerable<BodyStateDataSource> BodyStateDataSources =>
            RealTimeObservationService.Instance.AllDataSources.OfType<BodyStateDataSource>();
        
        /// <summary>
        /// Accepts any DataSource but keeps it only as a BodyStateDataSource. Anything else stores
        /// null and leaves Config.SensorPositionDataSourceId unchanged.
        /// </summary>
        public DataSource SensorPositionDataSource
        {
            get { return sensorPositionDataSource; }
            set
            {
                if (!ReferenceEquals(sensorPositionDataSource, value))
                {
                    sensorPositionDataSource = value as BodyStateDataSource;
                    if (sensorPositionDataSource != null)
                        Config.SensorPositionDataSourceId = sensorPositionDataSource.Id;

                    NotifyOfPropertyChange(nameof(SensorPositionDataSource));
                }
            }
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        /// <summary>
        /// Order matters: Config is copied first because the Name and SensorPositionDataSource
        /// setters write into it. The provider editor is built over the copy's
        /// ObservationSetupConfig, so its edits land in the same copy.
        /// </summary>
        private void UpdateFromModel()
        {
            Config = new SeabedElevationConfig(calculation.Config);
            Name = Config.Name;
            SensorPositionDataSource = RealTimeObservationService.FindBodyStateDataSource(Config.SensorPositionDataSourceId);

            LengthStringConverter lengthStringConverter = new LengthStringConverter();
            DistanceProviderConfig = new ObservationDataProviderExConfigViewModel<DistanceObservation, Length>(Config.ObservationSetupConfig, lengthStringConverter);

            Refresh();
        }

        /// <summary>
        /// Compares the edited copy with the calculation's config by value.
        /// </summary>
        public override bool HasChanges()
        {
            return !Config.Equals(calculation.Config);
        }

        public override void SaveChanges()
        {
            try
            {
                // Passes a new copy so later edits in the dialog cannot change the live config;
                // any exception is shown to the user instead of escaping.
                calculation.UpdateConfig(new SeabedElevationConfig(Config));
                calculation.NotifyConfigChanged();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }

    #endregion
}
