/*
 * Dialog view model that edits a copy of a DTM elevation calculation's config and writes it back
 * on save. OnInitialize and RevertChanges rebuild the copy, the list of position sources and the
 * altitude sub-view from the calculation. Property setters write edits straight into the copy.
 * HasChanges compares the copy with the live config, and SaveChanges hands the calculation a
 * further copy and raises its ConfigChanged. Editing is disabled for users who are not
 * supervisors.
 */
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Linq;
using ElleVo.Calculations.DtmElevationCalculation.Models;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using Caliburn.Micro;

namespace ElleVo.Calculations.DtmElevationCalculation.ViewModels
{
    internal class ConfigureDtmElevationCalculationViewModel : SaveableScreen
    {
        private readonly Models.DtmElevationCalculation calculation;
        private string name;
        private bool isReadOnly;
        private DataSource<Geographic2DObservation> sensorPositionDataSource;

        public ConfigureDtmElevationCalculationViewModel(Models.DtmElevationCalculation calculation, DialogButtons buttons)
            : base(buttons)
        {
            this.calculation = calculation;
            isReadOnly = !Security.IsSupervisor;
        }

        public string Name
        {
            get => name;
            set
            {
                if (value == name)
                {
                    return;
                }

                name = value;

                // A blank or whitespace name is shown but not written to the config, so the config
                // keeps its last non-blank name.
                if (!string.IsNullOrWhiteSpace(name))
                {
                    Config.Name = name;
                }

                NotifyOfPropertyChange(() => Name);
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value == isReadOnly)
                {
                    return;
                }

                isReadOnly = value;
                NotifyOfPropertyChange(() => IsReadOnly);
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        public bool IsEnabled => !isReadOnly;

        public DtmElevationConfig Config { get; private set; }

        public BindableCollection<DataSource<Geographic2DObservation>> Geographic2DDataSources { get; private set; }

        public DataSource SensorPositionDataSource
        {
            get => sensorPositionDataSource;
            set
            {
                if (sensorPositionDataSource == value)
                    return;
                // Anything that is not a Geographic2D data source becomes null, which sets the
                // configured id to Guid.Empty.
                sensorPositionDataSource = value as DataSource<Geographic2DObservation>;
                Config.SensorPositionDataSourceId = sensorPositionDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(() => SensorPositionDataSource);
            }
        }

        public ObservationDataProviderExConfigViewModel<DistanceObservation, Length> AltitudeProviderConfig { get; private set; }

        protected override void OnInitialize()
        {
            UpdateFromModel();

            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // The copy must exist first, because the Name and SensorPositionDataSource setters
            // below write into it.
            Config = new DtmElevationConfig(calculation.Config);
            Name = Config.Name;
            // Lists every known data source that produces Geographic2D observations.
            Geographic2DDataSources = new BindableCollection<DataSource<Geographic2DObservation>>(RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<Geographic2DObservation>>());
            SensorPositionDataSource = RealTimeObservationService.FindDataSource<Geographic2DObservation>(Config.SensorPositionDataSourceId);
            // The altitude sub-view wraps the same AltitudeProviderConfig object that the copy
            // holds.
            AltitudeProviderConfig = new ObservationDataProviderExConfigViewModel<DistanceObservation, Length>(Config.AltitudeProviderConfig, new DistanceStringConverter());


            // Refresh notifies bindings of every property, including the collection and sub-view,
            // whose setters raise no notification.
            Refresh();
        }

        public override bool HasChanges()
        {
            return !Config.Equals(calculation.Config);
        }

        public override void SaveChanges()
        {
            try
            {
                // A further copy is passed because UpdateConfig keeps the object it is given, so
                // later edits in this dialog cannot alter the live config.
                calculation.UpdateConfig(new DtmElevationConfig(Config));
                calculation.NotifyConfigChanged();
            }
            catch (Exception ex)
            {
                // Any failure is shown in a message box, not rethrown.
                MessageBox.Show(ex.Message);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

    }
}
