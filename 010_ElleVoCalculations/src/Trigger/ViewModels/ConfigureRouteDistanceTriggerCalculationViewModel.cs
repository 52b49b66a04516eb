/*
 * Edits a route-distance trigger calculation's configuration in a dialog. The constructor fills
 * the selectable lists: data sources by observation type from the real-time observation service,
 * every RouteDistanceType value, and the PointToRouteGuidance items from the calculation's
 * guidance service. UpdateFromModel, run from OnInitialize and RevertChanges, copies the model's
 * config into Config and resolves the selected data sources from the stored ids. Bound properties
 * read and write that copy, and selecting a data source writes its Id into it. SaveChanges passes
 * a further copy to the calculation.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.Calculations.Trigger.ViewModels
{
    internal class ConfigureRouteDistanceTriggerCalculationViewModel : SaveableScreen
    {
        private readonly RouteDistanceTriggerCalc _calculation;
        private bool _isReadOnly;
        private DataSource<Geographic2DObservation> _geographic2DDataSource;
        private DataSource<LinearVelocityObservation> _linearVelocityDataSource;
        private DataSource<LinearAccelerationObservation> _linearAccelerationDataSource;

        public ConfigureRouteDistanceTriggerCalculationViewModel(RouteDistanceTriggerCalc calculation,
            DialogButtons buttons) : base(buttons)
        {
            _calculation = calculation;
            // Only supervisors may edit. The flag is fixed at construction.
            _isReadOnly = !Security.IsSupervisor;
            // The lists are snapshots taken at construction. Data sources added to the service
            // later do not appear until a new dialog is created.
            Geographic2DDataSources =
                new BindableCollection<DataSource<Geographic2DObservation>>(RealTimeObservationService.Instance
                    .AllDataSourcesOfType<Geographic2DObservation>());
            LinearVelocityDataSources =
                new BindableCollection<DataSource<LinearVelocityObservation>>(RealTimeObservationService.Instance
                    .AllDataSourcesOfType<LinearVelocityObservation>());
            LinearAccelerationDataSources =
                new BindableCollection<DataSource<LinearAccelerationObservation>>(RealTimeObservationService.Instance
                    .AllDataSourcesOfType<LinearAccelerationObservation>());

            DistanceTypeOptions =
                new BindableCollection<RouteDistanceType>(Enum.GetValues(typeof(RouteDistanceType))
                    .Cast<RouteDistanceType>());

            // Each entry is (Id, Name), so the view can show the name and bind
            // GuidanceCalculationId to the Guid. Guidance items of any other type are left out.
            GuidanceCalculations =
                new ObservableCollection<Tuple<Guid, string>>(
                    calculation.GuidanceService.Items.OfType<PointToRouteGuidance>().Select(
                        i => Tuple.Create(i.Id, i.Name)));
        }

        /// <summary>
        /// Config stays null until UpdateFromModel runs. Every Config-backed property therefore
        /// needs OnInitialize to have run before it is read.
        /// </summary>
        private RouteDistanceTriggerConfig Config { get; set; }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (value == _isReadOnly) return;
                _isReadOnly = value;
                NotifyOfPropertyChange(nameof(IsReadOnly));
                NotifyOfPropertyChange(nameof(IsNotReadOnly));
            }
        }

        public bool IsNotReadOnly => !IsReadOnly;

        public bool IsEnabled
        {
            get => Config.IsEnabled;
            set
            {
                if (value == Config.IsEnabled) return;
                Config.IsEnabled = value;
                NotifyOfPropertyChange();
            }
        }

        public string Name
        {
            get => Config.Name;
            set
            {
                if (value == Config.Name) return;
                Config.Name = value;
                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<RouteDistanceType> DistanceTypeOptions { get; }

        public RouteDistanceType RouteDistanceType
        {
            get => Config.RouteDistanceType;
            set
            {
                Config.RouteDistanceType = value;
                NotifyOfPropertyChange();
            }
        }

        public int RunInIntervals
        {
            get => Config.RunInCount;
            set
            {
                Config.RunInCount = value;
                NotifyOfPropertyChange();
            }
        }

        public int RunOutIntervals
        {
            get => Config.RunOutCount;
            set
            {
                Config.RunOutCount = value;
                NotifyOfPropertyChange();
            }
        }

        public Length Interval
        {
            get => Config.Interval;
            set
            {
                Config.Interval = value;
                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<DataSource<Geographic2DObservation>> Geographic2DDataSources { get; }

        /// <summary>
        /// The setter takes the non-generic DataSource from the view and casts it. A value of
        /// another observation type, or null, leaves the field null and keeps the previously stored
        /// id in Config. Only a matching source overwrites Config.Geographic2DDataSourceId.
        /// </summary>
        public DataSource Geographic2DDataSource
        {
            get => _geographic2DDataSource;
            set
            {
                if (_geographic2DDataSource == value) return;
                _geographic2DDataSource = value as DataSource<Geographic2DObservation>;

                if (_geographic2DDataSource != null)
                    Config.Geographic2DDataSourceId = _geographic2DDataSource.Id;

                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<DataSource<LinearVelocityObservation>> LinearVelocityDataSources { get; }

        /// <summary>
        /// Same cast-and-store rule as Geographic2DDataSource, for the velocity source id.
        /// </summary>
        public DataSource LinearVelocityDataSource
        {
            get => _linearVelocityDataSource;
            set
            {
                if (_linearVelocityDataSource == value) return;
                _linearVelocityDataSource = value as DataSource<LinearVelocityObservation>;

                if (_linearVelocityDataSource != null)
                    Config.LinearVelocityDataSourceId = _linearVelocityDataSource.Id;

                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<DataSource<LinearAccelerationObservation>> LinearAccelerationDataSources { get; }

        /// <summary>
        /// Same cast-and-store rule as Geographic2DDataSource, for the acceleration source id.
        /// </summary>
        public DataSource LinearAccelerationDataSource
        {
            get => _linearAccelerationDataSource;
            set
            {
                if (_linearAccelerationDataSource == value) return;
                _linearAccelerationDataSource = value as DataSource<LinearAccelerationObservation>;

                if (_linearAccelerationDataSource != null)
                    Config.LinearAccelerationDataSourceId = _linearAccelerationDataSource.Id;

                NotifyOfPropertyChange();
            }
        }

        public ObservableCollection<Tuple<Guid, string>> GuidanceCalculations { get; }

        /// <summary>
        /// The selection is stored straight into the working Config as the Guid taken from the
        /// chosen GuidanceCalculations tuple.
        /// </summary>
        public Guid GuidanceCalculationId
        {
            get => Config.GuidanceCalculationId;
            set => Config.GuidanceCalculationId = value;
        }

        protected override void OnInitialize()
        {
            // Here the base initialization runs before Config is built from the model.
            base.OnInitialize();
            UpdateFromModel();
        }

        private void UpdateFromModel()
        {
            // Each DataSource setter below writes the found source's id back into Config, and that
            // id is the one just read from it. If FindDataSource returns null, for example because
            // the source no longer exists, the selection shows empty but the old id stays in
            // Config.
            Config = new RouteDistanceTriggerConfig(_calculation.Config);
            Geographic2DDataSource =
                RealTimeObservationService.FindDataSource<Geographic2DObservation>(Config.Geographic2DDataSourceId);
            LinearVelocityDataSource =
                RealTimeObservationService.FindDataSource<LinearVelocityObservation>(Config.LinearVelocityDataSourceId);
            LinearAccelerationDataSource =
                RealTimeObservationService.FindDataSource<LinearAccelerationObservation>(Config
                    .LinearAccelerationDataSourceId);
            // Refresh re-reads all bindings, since Config was replaced as a whole.
            Refresh();
        }

        public override bool HasChanges()
        {
            // This relies on RouteDistanceTriggerConfig.Equals comparing values between the
            // working copy and the model's config.
            return !Config.Equals(_calculation.Config);
        }

        public override void SaveChanges()
        {
            try
            {
                // Passing a fresh copy keeps later dialog edits from reaching the saved config. A
                // failure is reported in a message box and not rethrown.
                _calculation.UpdateConfig(new RouteDistanceTriggerConfig(Config));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
