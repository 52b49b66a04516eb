/*
 * Edits a working copy of a predicted-position calculation's configuration in a saveable dialog.
 * The constructor fills six bindable lists with the real-time observation service's data sources,
 * one list per observation kind, and sets read-only mode for non-supervisors. OnInitialize, and
 * later RevertChanges, rebuild Config from the calculation's config and look up each stored source
 * id to preselect an entry. Each selection setter writes the chosen source's Id back into Config.
 * HasChanges compares Config with the calculation's config, and SaveChanges hands the calculation
 * a new config built from it. Config is null until OnInitialize runs, so Name and the selection
 * setters depend on that call order.
 */
using System;
using Caliburn.Micro;
using ElleVo.Calculations.PredictedPosition.Models;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.PredictedPosition.ViewModels
{
    internal class ConfigurePredictedPositionCalculationViewModel : SaveableScreen
    {
        /// <summary>
        /// The calculation being edited; it is read only by UpdateFromModel and HasChanges and
        /// written only through UpdateConfig in SaveChanges.
        /// </summary>
        private readonly PredictedPositionCalculation calculation;
        private bool isReadOnly;
        private DataSource<Geographic2DObservation> geographic2DDataSource;
        private DataSource<HeadingObservation> headingDataSource;
        private DataSource<LinearVelocityObservation> linearVelocityDataSource;
        private DataSource<LinearAccelerationObservation> linearAccelerationDataSource;
        private DataSource<AngularVelocityObservation> angularVelocityDataSource;
        private DataSource<AngularAccelerationObservation> angularAccelerationDataSource;
        private TimeReferenceConfigsViewModel timeReferences;

        public ConfigurePredictedPositionCalculationViewModel(PredictedPositionCalculation calculation,
                                                              DialogButtons buttons) : base(buttons)
        {
            this.calculation = calculation;

            // Non-supervisors start read-only, and IsEnabled exposes the inverse of this flag.
            isReadOnly = !Security.IsSupervisor;

            // These lists are filled once, here; UpdateFromModel and RevertChanges do not rebuild
            // them.
            Geographic2DDataSources =
                new BindableCollection<DataSource<Geographic2DObservation>>(
                    RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>());
            HeadingDataSources =
                new BindableCollection<DataSource<HeadingObservation>>(
                    RealTimeObservationService.Instance.AllDataSourcesOfType<HeadingObservation>());
            LinearVelocityDataSources =
                new BindableCollection<DataSource<LinearVelocityObservation>>(
                    RealTimeObservationService.Instance.AllDataSourcesOfType<LinearVelocityObservation>());
            LinearAccelerationDataSources =
                new BindableCollection<DataSource<LinearAccelerationObservation>>(
                    RealTimeObservationService.Instance.AllDataSourcesOfType<LinearAccelerationObservation>());
            AngularVelocityDataSources =
                new BindableCollection<DataSource<AngularVelocityObservation>>(
                    RealTimeObservationService.Instance.AllDataSourcesOfType<AngularVelocityObservation>());
            AngularAccelerationDataSources =
                new BindableCollection<DataSource<AngularAccelerationObservation>>(
                    RealTimeObservationService.Instance.AllDataSourcesOfType<AngularAccelerationObservation>());
        }

        public string Name
        {
            get => Config.Name;
            set
            {
                // Skips the write and the notification when the name is unchanged.
                if (value == Config.Name) { return; }
                Config.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                // IsEnabled is derived from isReadOnly, so it is notified together with
                // IsReadOnly.
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    NotifyOfPropertyChange(nameof(IsReadOnly));
                    NotifyOfPropertyChange(nameof(IsEnabled));
                }
            }
        }

        public bool IsEnabled => !isReadOnly;

        public PredictedPositionConfig Config { get; private set; }

        public BindableCollection<DataSource<Geographic2DObservation>> Geographic2DDataSources { get; }

        /// <summary>
        /// The setter casts with `as`, so a value of another observation type is stored as null. A
        /// null selection leaves Config.Geographic2DDataSourceId as it was, so clearing the
        /// selection does not clear the stored id.
        /// </summary>
        public DataSource Geographic2DDataSource
        {
            get => geographic2DDataSource;
            set
            {
                // Compares the incoming value before the cast, so the same instance set twice
                // raises no notification.
                if (geographic2DDataSource == value) { return; }
                geographic2DDataSource = value as DataSource<Geographic2DObservation>;
                if (geographic2DDataSource != null)
                {
                    Config.Geographic2DDataSourceId = geographic2DDataSource.Id;
                }
                NotifyOfPropertyChange(nameof(Geographic2DDataSource));
            }
        }

        public BindableCollection<DataSource<HeadingObservation>> HeadingDataSources { get; }

        /// <summary>
        /// Follows the same pattern as Geographic2DDataSource: a null or mismatched value keeps the
        /// existing HeadingDataSourceId.
        /// </summary>
        public DataSource HeadingDataSource
        {
            get => headingDataSource;
            set
            {
                if (headingDataSource == value) { return; }
                headingDataSource = value as DataSource<HeadingObservation>;
                if (headingDataSource != null)
                {
                    Config.HeadingDataSourceId = headingDataSource.Id;
                }
                NotifyOfPropertyChange(nameof(HeadingDataSource));
            }
        }

        public BindableCollection<DataSource<LinearVelocityObservation>> LinearVelocityDataSources { get; }

        /// <summary>
        /// Follows the same cast-then-write-id pattern; null keeps LinearVelocityDataSourceId.
        /// </summary>
        public DataSource LinearVelocityDataSource
        {
            get => linearVelocityDataSource;
            set
            {
                if (linearVelocityDataSource == value) { return; }
                linearVelocityDataSource = value as DataSource<LinearVelocityObservation>;
                if (linearVelocityDataSource != null)
                {
                    Config.LinearVelocityDataSourceId = linearVelocityDataSource.Id;
                }
                NotifyOfPropertyChange(nameof(LinearVelocityDataSource));
            }
        }

        public BindableCollection<DataSource<LinearAccelerationObservation>> LinearAccelerationDataSources { get; }

        /// <summary>
        /// Follows the same cast-then-write-id pattern; null keeps LinearAccelerationDataSourceId.
        /// </summary>
        public DataSource LinearAccelerationDataSource
        {
            get => linearAccelerationDataSource;
            set
            {
                if (linearAccelerationDataSource == value) { return; }
                linearAccelerationDataSource = value as DataSource<LinearAccelerationObservation>;
                if (linearAccelerationDataSource != null)
                {
                    Config.LinearAccelerationDataSourceId = linearAccelerationDataSource.Id;
                }
                NotifyOfPropertyChange(nameof(LinearAccelerationDataSource));
            }
        }

        public BindableCollection<DataSource<AngularVelocityObservation>> AngularVelocityDataSources { get; }

        /// <summary>
        /// Follows the same cast-then-write-id pattern; null keeps AngularVelocityDataSourceId.
        /// </summary>
        public DataSource AngularVelocityDataSource
        {
            get => angularVelocityDataSource;
            set
            {
                if (angularVelocityDataSource == value) { return; }
                angularVelocityDataSource = value as DataSource<AngularVelocityObservation>;
                if (angularVelocityDataSource != null)
                {
                    Config.AngularVelocityDataSourceId = angularVelocityDataSource.Id;
                }
                NotifyOfPropertyChange(nameof(AngularVelocityDataSource));
            }
        }

        public BindableCollection<DataSource<AngularAccelerationObservation>> AngularAccelerationDataSources { get; }

        /// <summary>
        /// Follows the same cast-then-write-id pattern; null keeps AngularAccelerationDataSourceId.
        /// </summary>
        public DataSource AngularAccelerationDataSource
        {
            get => angularAccelerationDataSource;
            set
            {
                if (angularAccelerationDataSource == value) { return; }
                angularAccelerationDataSource = value as DataSource<AngularAccelerationObservation>;
                if (angularAccelerationDataSource != null)
                {
                    Config.AngularAccelerationDataSourceId = angularAccelerationDataSource.Id;
                }
                NotifyOfPropertyChange(nameof(AngularAccelerationDataSource));
            }
        }

        /// <summary>
        /// Replaced on every UpdateFromModel so that it wraps the time-reference list of the
        /// current Config.
        /// </summary>
        public TimeReferenceConfigsViewModel TimeReferences
        {
            get => timeReferences;
            set
            {
                if (timeReferences == value) { return; }
                timeReferences = value;
                NotifyOfPropertyChange(nameof(TimeReferences));
            }
        }

        protected override void OnInitialize()
        {
            // Config must exist before the base initialization runs, so the model is loaded first.
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // Builds a new PredictedPositionConfig from the calculation's config. All dialog edits
            // go to this object until SaveChanges.
            Config = new PredictedPositionConfig(calculation.Config);
            // Each lookup result goes through the property setter, which writes the found source's
            // Id back into Config and notifies the view. If the lookup gives null, the loaded id
            // stays in Config.
            Geographic2DDataSource = RealTimeObservationService.FindDataSource<Geographic2DObservation>(Config.Geographic2DDataSourceId);
            HeadingDataSource = RealTimeObservationService.FindDataSource<HeadingObservation>(Config.HeadingDataSourceId);
            LinearVelocityDataSource = RealTimeObservationService.FindDataSource<LinearVelocityObservation>(Config.LinearVelocityDataSourceId);
            LinearAccelerationDataSource = RealTimeObservationService.FindDataSource<LinearAccelerationObservation>(Config.LinearAccelerationDataSourceId);
            AngularVelocityDataSource = RealTimeObservationService.FindDataSource<AngularVelocityObservation>(Config.AngularVelocityDataSourceId);
            AngularAccelerationDataSource = RealTimeObservationService.FindDataSource<AngularAccelerationObservation>(Config.AngularAccelerationDataSourceId);
            // The wrapper receives Config.TimeReferences itself, so adding or removing time
            // references edits Config's list directly.
            TimeReferences = new TimeReferenceConfigsViewModel(Config.TimeReferences);
        }

        public override bool HasChanges()
        {
            // Any field that PredictedPositionConfig.Equals compares, including the time
            // references, counts as a pending change.
            return !Config.Equals(calculation.Config);
        }

        public override void SaveChanges()
        {
            try
            {
                // The calculation receives a new config built from Config rather than Config
                // itself, so the dialog keeps editing its own object.
                calculation.UpdateConfig(new PredictedPositionConfig(Config));
            }
            catch (Exception e)
            {
                // A failure in UpdateConfig is shown as a message box instead of propagating to
                // the caller.
                MessageBox.Show(e.Message);
            }
        }

        public override void RevertChanges()
        {
            // Reloads from the calculation's config. This discards edits to the name, the source
            // selections and the time references, and it replaces TimeReferences with a new
            // wrapper.
            UpdateFromModel();
        }
    }
}
