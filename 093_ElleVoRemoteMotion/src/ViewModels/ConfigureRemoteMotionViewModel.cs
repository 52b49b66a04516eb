/*
 * Edits one MotionCalculation through local copies of its name, observation data sources,
 * pitch/roll filter settings, sensor positions and remote targets, and writes back only the parts
 * that differ. MotionCalculation must be set before activation: OnActivate loads every local value
 * from it and subscribes to ConfigChanged, which reloads them again, and OnDeactivate
 * unsubscribes. HasChanges and SaveChanges compare the same pairs of model and local values, and
 * SaveChanges always ends by calling NotifyConfigChanged. Each remote target is wrapped by
 * RemoteTargetViewModelFactory in a RemoteTargetViewModel, which holds its own edited name,
 * description and sample period and saves them into the target it wraps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.BigTextView;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Filters;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.RemoteMotion.Models;
using DataSourceType = ElleVo.NavViewCore.Observations.DataSource;

namespace ElleVo.RemoteMotion.ViewModels
{
    /// <summary>
    /// Provides a view model for remote motion.
    /// </summary>
    internal class ConfigureRemoteMotionViewModel : SaveableScreen
    {
        private string name;

        /// <summary>
        /// Each field holds the selection for one observation type. The public setters cast with
        /// as, so a source of another observation type is stored as null.
        /// </summary>
        private DataSource<HeaveObservation> heaveDataSource;
        private DataSource<PitchRollObservation> pitchRollDataSource;
        private DataSource<LinearVelocityObservation> linearVelocityDataSource;
        private DataSource<LinearAccelerationObservation> linearAccelerationDataSource;
        private DataSource<AngularVelocityObservation> angularVelocityDataSource;
        private DataSource<AngularAccelerationObservation> angularAccelerationDataSource;
        private DataSource<HeadingObservation> headingDataSource;
        /// <summary>
        /// Edited sensor positions, compared against the SensorConfiguration positions of the model
        /// in HasChanges and SaveChanges.
        /// </summary>
        private Engineering3D heaveSensorPosition;
        private Engineering3D motionSensorPosition;
        private bool isPitchRollFilterEnabled;
        /// <summary>
        /// The filter type picks the strategy, and filterConfigurationViewModel holds that
        /// strategy's editable settings. The FilterType setter rebuilds the configuration view
        /// model whenever the type changes.
        /// </summary>
        private FilterStrategyType filterType;
        private FilterConfigurationViewModel filterConfigurationViewModel;
        /// <summary>
        /// The model being edited. It is read by every load, compare and save path, and it raises
        /// no change notification.
        /// </summary>
        private MotionCalculation motionCalculation;
        private RelayCommand addRemoteTargetCommand;
        private RelayCommand removeRemoteTargetCommand;

        /// <summary>
        /// RemoteTargets is created here so it is never null. The other fields keep their defaults
        /// until UpdateFromModel runs on activation.
        /// </summary>
        public ConfigureRemoteMotionViewModel()
            : base(DialogButtons.OkCancel)
        {
            RemoteTargets = new ObservableCollection<RemoteTargetViewModel>();
        }

        /// <summary>
        /// Set this before activation. OnActivate loads from and subscribes to the instance present
        /// at that moment, and OnDeactivate unsubscribes from whatever instance is present then.
        /// </summary>
        public MotionCalculation MotionCalculation
        {
            get
            {
                return motionCalculation;
            }
            set
            {
                motionCalculation = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name != value)
                {
                    name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        /// <summary>
        /// The first entry is the None placeholder, followed by every heave source the
        /// RealTimeObservationService lists. The iterator is lazy, so each enumeration queries the
        /// service again.
        /// </summary>
        public IEnumerable<DataSourceType> HeaveObservationItems
        {
            get
            {
                yield return DataSource<HeaveObservation>.None;

                foreach (var item in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<HeaveObservation>>())
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// The getter returns the typed field, so a source of the wrong type that was set here
        /// reads back as null.
        /// </summary>
        public DataSourceType HeaveDataSource
        {
            get
            {
                return heaveDataSource;
            }
            set
            {
                if (value != heaveDataSource)
                {
                    heaveDataSource = value as DataSource<HeaveObservation>;
                    NotifyOfPropertyChange(() => HeaveDataSource);
                    // Raises a notification by string name so that bindings on CanHaveHeave
                    // re-evaluate whenever the heave source changes.
                    NotifyOfPropertyChange("CanHaveHeave");
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as HeaveObservationItems, for pitch/roll sources.
        /// </summary>
        public IEnumerable<DataSourceType> PitchRollObservationItems
        {
            get
            {
                yield return DataSource<PitchRollObservation>.None;

                foreach (var item in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<PitchRollObservation>>())
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// The as cast stores null for a source that is not a pitch/roll source.
        /// </summary>
        public DataSourceType PitchRollDataSource
        {
            get
            {
                return pitchRollDataSource;
            }
            set
            {
                if (value != pitchRollDataSource)
                {
                    pitchRollDataSource = value as DataSource<PitchRollObservation>;
                    NotifyOfPropertyChange(() => PitchRollDataSource);
                }
            }
        }

        public bool IsPitchRollFilterEnabled
        {
            get
            {
                return isPitchRollFilterEnabled;
            }

            set
            {
                if (value != isPitchRollFilterEnabled)
                {
                    isPitchRollFilterEnabled = value;
                    NotifyOfPropertyChange(() => IsPitchRollFilterEnabled);
                }
            }
        }

        /// <summary>
        /// The static list of selectable strategies with their display text. The order here sets
        /// the order in which they are offered.
        /// </summary>
        public static IEnumerable<Tuple<FilterStrategyType, string>> FilterTypes
        {
            get
            {
                yield return Tuple.Create(FilterStrategyType.EMA, "Exponential moving average");
                yield return Tuple.Create(FilterStrategyType.MMA, "Modified moving average");
                yield return Tuple.Create(FilterStrategyType.SMA, "Simple moving average");
            }
        }

        /// <summary>
        /// Changing the type builds a new strategy and replaces the configuration view model. The
        /// previous settings are dropped except for the period.
        /// </summary>
        public FilterStrategyType FilterType
        {
            get
            {
                return filterType;
            }

            set
            {
                if (filterType != value)
                {
                    filterType = value;

                    // The period is read from the current strategy so that it carries over to the
                    // new type. For example, if the old strategy's period reads as 10, the new
                    // strategy is created with period 10. Before any configuration view model
                    // exists, null is passed instead.
                    int? period = FilterConfigurationViewModel == null ? default(int?) : FilterStrategyFactory.GetFilterPeriod(FilterConfigurationViewModel.FilterStrategy);

                    var filter = FilterStrategyFactory.Create(filterType, period);

                    // The assignment goes through the property setter, so the view is notified
                    // that the configuration view model was replaced.
                    FilterConfigurationViewModel = FilterConfigurationViewModel.Create(filter);

                    NotifyOfPropertyChange(() => FilterType);
                }
            }
        }

        /// <summary>
        /// Also assigned directly by UpdateFromModel from the model's current strategy.
        /// </summary>
        public FilterConfigurationViewModel FilterConfigurationViewModel
        {
            get
            {
                return filterConfigurationViewModel;
            }
            set
            {
                if (filterConfigurationViewModel != value)
                {
                    filterConfigurationViewModel = value;
                    NotifyOfPropertyChange(() => FilterConfigurationViewModel);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as HeaveObservationItems, for linear velocity sources.
        /// </summary>
        public IEnumerable<DataSourceType> LinearVelocityItems
        {
            get
            {
                yield return DataSource<LinearVelocityObservation>.None;

                foreach (var item in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<LinearVelocityObservation>>())
                {
                    yield return item;
                }

            }
        }

        /// <summary>
        /// The as cast stores null for a source of another observation type.
        /// </summary>
        public DataSourceType LinearVelocityDataSource
        {
            get
            {
                return linearVelocityDataSource;
            }
            set
            {
                if (value != linearVelocityDataSource)
                {
                    linearVelocityDataSource = value as DataSource<LinearVelocityObservation>;
                    NotifyOfPropertyChange(() => LinearVelocityDataSource);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as HeaveObservationItems, for linear acceleration sources.
        /// </summary>
        public IEnumerable<DataSourceType> LinearAccelerationItems
        {
            get
            {
                yield return DataSource<LinearAccelerationObservation>.None;

                foreach (var item in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<LinearAccelerationObservation>>())
                {
                    yield return item;
                }
            }
        }

        public DataSourceType LinearAccelerationDataSource
        {
            get
            {
                return linearAccelerationDataSource;
            }
            set
            {
                if (value != linearAccelerationDataSource)
                {
                    linearAccelerationDataSource = value as DataSource<LinearAccelerationObservation>;
                    NotifyOfPropertyChange(() => LinearAccelerationDataSource);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as HeaveObservationItems, for angular velocity sources.
        /// </summary>
        public IEnumerable<DataSourceType> AngularVelocityItems
        {
            get
            {
                yield return DataSource<AngularVelocityObservation>.None;

                foreach (var item in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<AngularVelocityObservation>>())
                {
                    yield return item;
                }
            }
        }

        public DataSourceType AngularVelocityDataSource
        {
            get
            {
                return angularVelocityDataSource;
            }
            set
            {
                if (value != angularVelocityDataSource)
                {
                    angularVelocityDataSource = value as DataSource<AngularVelocityObservation>;
                    NotifyOfPropertyChange(() => AngularVelocityDataSource);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as HeaveObservationItems, for angular acceleration sources.
        /// </summary>
        public IEnumerable<DataSourceType> AngularAccelerationItems
        {
            get
            {
                yield return DataSource<AngularAccelerationObservation>.None;

                foreach (var item in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<AngularAccelerationObservation>>())
                {
                    yield return item;
                }
            }
        }

        public DataSourceType AngularAccelerationDataSource
        {
            get
            {
                return angularAccelerationDataSource;
            }
            set
            {
                if (value != angularAccelerationDataSource)
                {
                    angularAccelerationDataSource = value as DataSource<AngularAccelerationObservation>;
                    NotifyOfPropertyChange(() => AngularAccelerationDataSource);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as HeaveObservationItems, for heading sources.
        /// </summary>
        public IEnumerable<DataSourceType> HeadingObservationItems
        {
            get
            {
                yield return DataSource<HeadingObservation>.None;

                foreach (var item in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<HeadingObservation>>())
                {
                    yield return item;
                }
            }
        }

        public DataSourceType HeadingDataSource
        {
            get
            {
                return headingDataSource;
            }
            set
            {
                if (value != headingDataSource)
                {
                    headingDataSource = value as DataSource<HeadingObservation>;
                    NotifyOfPropertyChange(() => HeadingDataSource);
                }
            }
        }

        /// <summary>
        /// Loaded by UpdateHeaveSensorFromModel and turned back into a new SensorConfiguration when
        /// saved.
        /// </summary>
        public Engineering3D HeaveSensorPosition
        {
            get
            {
                return heaveSensorPosition;
            }
            set
            {
                if (value != heaveSensorPosition)
                {
                    heaveSensorPosition = value;
                    NotifyOfPropertyChange(() => HeaveSensorPosition);
                }
            }
        }

        /// <summary>
        /// Loaded by UpdateImuSensorFromModel and saved through UpdateImuSensor.
        /// </summary>
        public Engineering3D MotionSensorPosition
        {
            get
            {
                return motionSensorPosition;
            }
            set
            {
                if (value != motionSensorPosition)
                {
                    motionSensorPosition = value;
                    NotifyOfPropertyChange(() => MotionSensorPosition);
                }
            }
        }

        /// <summary>
        /// These strings are the parameters AddRemoteTargetCommand expects, and they match the
        /// cases in AddRemoteTarget.
        /// </summary>
        public IEnumerable<string> RemoteTargetTypes
        {
            get
            {
                yield return "Static";
                yield return "Dynamic";
            }
        }

        /// <summary>
        /// Reloads clear and refill this collection rather than replace it, so bindings keep the
        /// same instance and see its Clear and Add notifications.
        /// </summary>
        public ObservableCollection<RemoteTargetViewModel> RemoteTargets { get; private set; }

        /// <summary>
        /// Reloads every local value from the model that raised the event, replacing unsaved edits.
        /// A sender that is not a MotionCalculation becomes null, and then nothing is loaded.
        /// </summary>
        private void OnMotionCalculationConfigChanged(object sender, EventArgs e)
        {
            UpdateFromModel(sender as MotionCalculation);
        }

        // Commands and helpers.

        public ICommand AddRemoteTargetCommand
        {
            // Created lazily on first access and reused afterwards. The parameter is the target
            // type string, and the command can always execute.
            get
            {
                if (addRemoteTargetCommand == null)
                {
                    addRemoteTargetCommand = new RelayCommand
                    (
                        param => AddRemoteTarget(param as string),
                        param => true
                    );
                }
                return addRemoteTargetCommand;
            }
        }

        public ICommand RemoveRemoteTargetCommand
        {
            // A parameter that is not a RemoteTargetViewModel becomes null, and RemoveRemoteTarget
            // then ignores it.
            get
            {
                if (removeRemoteTargetCommand == null)
                {
                    removeRemoteTargetCommand = new RelayCommand
                    (
                        param => RemoveRemoteTarget(param as RemoteTargetViewModel),
                        param => true
                    );
                }
                return removeRemoteTargetCommand;
            }
        }

        /// <summary>
        /// Adds the target to the view list only. SaveChanges later adds it to the model, because
        /// its Id is not yet present there.
        /// </summary>
        private void AddRemoteTarget(string param)
        {
            RemoteTarget target = null;

            // "Dynamic" creates a dynamic target. "Static", null, and any other string all create
            // a static target.
            switch (param)
            {
                case "Dynamic":
                    target = RemoteTargetFactory.CreateDynamicTarget();
                    break;

                case "Static":
                default:
                    target = RemoteTargetFactory.CreateStaticTarget();
                    break;
            }

            // The new target takes the last listed target's name passed through
            // IncrementAlphanumeric. When the list is empty or the last name is null, the
            // factory's name is kept.
            var lastTarget = RemoteTargets.LastOrDefault();
            if (lastTarget?.Name != null)
            {
                target.Name = lastTarget.Name.IncrementAlphanumeric();
            }

            if (target != null)
            {
                RemoteTargets.Add(RemoteTargetViewModelFactory.Create(target));
            }
        }

        /// <summary>
        /// Removes the target from the view list only. SaveChanges removes it from the model,
        /// because its Id no longer appears in RemoteTargets.
        /// </summary>
        private void RemoveRemoteTarget(RemoteTargetViewModel item)
        {
            if (item == null)
            {
                return;
            }

            try
            {
                RemoteTargets.Remove(item);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the model before subscribing, so the initial load is not driven by ConfigChanged.
        /// </summary>
        protected override void OnActivate()
        {
            UpdateFromModel(MotionCalculation);

            if (MotionCalculation != null)
            {
                MotionCalculation.ConfigChanged += OnMotionCalculationConfigChanged;
            }

            base.OnActivate();
        }

        /// <summary>
        /// Unsubscribing here means a deactivated screen no longer reloads when the model changes.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (MotionCalculation != null)
            {
                MotionCalculation.ConfigChanged -= OnMotionCalculationConfigChanged;
            }

            base.OnDeactivate(close);
        }

        /// <summary>
        /// Copies the whole model into local state and replaces any edits. RevertChanges and the
        /// ConfigChanged handler both use it. Each property setter notifies only when its value
        /// actually differs.
        /// </summary>
        private void UpdateFromModel(MotionCalculation value)
        {
            if (value == null)
            {
                return;
            }

            Name = value.Name;

            HeaveDataSource = value.HeaveDataSource;
            PitchRollDataSource = value.PitchRollDataSource;
            IsPitchRollFilterEnabled = value.IsPitchRollFilterEnabled;
            // Assigns the field rather than the FilterType setter, which would build a fresh
            // strategy from the factory. Here the configuration view model is built from the
            // model's actual strategy, and FilterType is notified by hand.
            filterType = value.GetFilterStrategyType();
            NotifyOfPropertyChange(() => FilterType);
            FilterConfigurationViewModel = FilterConfigurationViewModel.Create(value.GetFilterStrategy());

            LinearVelocityDataSource = value.LinearVelocityDataSource;
            LinearAccelerationDataSource = value.LinearAccelerationDataSource;
            AngularVelocityDataSource = value.AngularVelocityDataSource;
            AngularAccelerationDataSource = value.AngularAccelerationDataSource;
            HeadingDataSource = value.HeadingDataSource;

            // A null SensorConfiguration leaves the previous position in place.
            UpdateHeaveSensorFromModel(value.HeaveSensorConfiguration);
            UpdateImuSensorFromModel(value.ImuSensorConfiguration);
            UpdateFromModel(value.RemoteTargets);
        }

        private void UpdateHeaveSensorFromModel(SensorConfiguration value)
        {
            if (value == null)
            {
                return;
            }

            // Builds a new Engineering3D from the model's position rather than holding the model's
            // instance.
            HeaveSensorPosition = new Engineering3D(value.SensorPosition);
        }

        private void UpdateImuSensorFromModel(SensorConfiguration value)
        {
            if (value == null)
            {
                return;
            }

            MotionSensorPosition = new Engineering3D(value.SensorPosition);
        }

        /// <summary>
        /// Rebuilds the list from scratch. Each view model wraps the model's own RemoteTarget
        /// instance, while edits stay in the view model until it is saved.
        /// </summary>
        private void UpdateFromModel(IEnumerable<RemoteTarget> items)
        {
            RemoteTargets.Clear();

            foreach (var item in items)
            {
                RemoteTargets.Add(RemoteTargetViewModelFactory.Create(item));
            }
        }

        /// <summary>
        /// Returns false when the model has no heave configuration, so SaveChanges never creates
        /// one.
        /// </summary>
        private bool HasHeaveSensorChanges(SensorConfiguration value)
        {
            if (value == null)
            {
                return false;
            }

            return !HeaveSensorPosition.Equals(value.SensorPosition);
        }

        /// <summary>
        /// Returns false when the model has no IMU configuration, so SaveChanges never creates one.
        /// </summary>
        private bool HasImuSensorChanges(SensorConfiguration value)
        {
            if (value == null)
            {
                return false;
            }

            return !MotionSensorPosition.Equals(value.SensorPosition);
        }

        /// <summary>
        /// Returns false for null. Differing counts catch pure additions or removals. With equal
        /// counts, any view Id missing from the model, or any matched view model with edits, counts
        /// as a change. For example, model {1,2} and view {1,3} both have two items, but Id 3 is
        /// absent from the model, so the result is true.
        /// </summary>
        private bool HasRemoteTargetsChanged(IEnumerable<RemoteTarget> items)
        {
            if (items == null)
            {
                return false;
            }

            if (RemoteTargets.Count() != items.Count())
            {
                return true;
            }

            foreach (var remoteTarget in RemoteTargets)
            {
                if (!items.Any(i => i.Id == remoteTarget.RemoteTarget.Id))
                {
                    return true;
                }

                // The Id match repeats the check above, so in practice this is true exactly when
                // the matched view model reports HasChanges.
                if (items.Any(i => i.Id == remoteTarget.RemoteTarget.Id && remoteTarget.HasChanges()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A short-circuit comparison of every local value against the model. It expects
        /// MotionCalculation and FilterConfigurationViewModel to be non-null, as they are after
        /// activation with a model.
        /// </summary>
        public override bool HasChanges()
        {
            return HasHeaveSensorChanges(MotionCalculation.HeaveSensorConfiguration)
                || HasImuSensorChanges(MotionCalculation.ImuSensorConfiguration)
                || HasRemoteTargetsChanged(MotionCalculation.RemoteTargets)
                || motionCalculation.HeaveDataSource != heaveDataSource
                || motionCalculation.PitchRollDataSource != pitchRollDataSource
                || motionCalculation.IsPitchRollFilterEnabled != isPitchRollFilterEnabled
                || FilterType != MotionCalculation.GetFilterStrategyType()
                || FilterConfigurationViewModel.HasChanges()
                || motionCalculation.LinearVelocityDataSource != LinearVelocityDataSource
                || motionCalculation.LinearAccelerationDataSource != LinearAccelerationDataSource
                || motionCalculation.AngularVelocityDataSource != AngularVelocityDataSource
                || motionCalculation.AngularAccelerationDataSource != AngularAccelerationDataSource
                || motionCalculation.HeadingDataSource != headingDataSource
                || motionCalculation.Name != name;
        }

        /// <summary>
        /// Writes back only the parts that differ, using the same comparisons as HasChanges. The
        /// typed fields are passed to Update one at a time.
        /// </summary>
        public override void SaveChanges()
        {
            if (HasHeaveSensorChanges(MotionCalculation.HeaveSensorConfiguration))
            {
                var value = new SensorConfiguration(HeaveSensorPosition);
                MotionCalculation.UpdateHeaveSensor(value);
            }

            if (HasImuSensorChanges(MotionCalculation.ImuSensorConfiguration))
            {
                var value = new SensorConfiguration(MotionSensorPosition);
                MotionCalculation.UpdateImuSensor(value);
            }

            if (motionCalculation.HeaveDataSource != heaveDataSource)
            {
                MotionCalculation.Update(heaveDataSource);
            }

            if (motionCalculation.PitchRollDataSource != pitchRollDataSource)
            {
                MotionCalculation.Update(pitchRollDataSource);
            }

            if (motionCalculation.IsPitchRollFilterEnabled != isPitchRollFilterEnabled)
            {
                MotionCalculation.UpdateIsPitchRollFilterEnabled(isPitchRollFilterEnabled);
            }

            // The configuration view model saves first, so its FilterStrategy carries the edited
            // settings when it is handed to the model.
            if (FilterType != MotionCalculation.GetFilterStrategyType() || FilterConfigurationViewModel.HasChanges())
            {
                FilterConfigurationViewModel.SaveChanges();
                MotionCalculation.UpdateFilter(FilterConfigurationViewModel.FilterStrategy);
            }

            if (motionCalculation.LinearVelocityDataSource != linearVelocityDataSource)
            {
                MotionCalculation.Update(linearVelocityDataSource);
            }

            if (motionCalculation.LinearAccelerationDataSource != linearAccelerationDataSource)
            {
                MotionCalculation.Update(linearAccelerationDataSource);
            }

            if (motionCalculation.AngularVelocityDataSource != angularVelocityDataSource)
            {
                MotionCalculation.Update(angularVelocityDataSource);
            }

            if (motionCalculation.AngularAccelerationDataSource != angularAccelerationDataSource)
            {
                MotionCalculation.Update(angularAccelerationDataSource);
            }

            if (motionCalculation.HeadingDataSource != headingDataSource)
            {
                MotionCalculation.Update(headingDataSource);
            }

            // The name is assigned directly on the model rather than through an update method.
            if (motionCalculation.Name != name)
            {
                motionCalculation.Name = name;
            }

            // Reconciles by Id. View targets missing from the model are saved and then added.
            // Existing targets with edits are only saved. Model targets missing from the view are
            // removed. For example, model {1,2} and view {1 edited, 3 new} result in 1 saved, 3
            // saved and added, and 2 removed.
            if (HasRemoteTargetsChanged(MotionCalculation.RemoteTargets))
            {
                foreach (var remoteTarget in RemoteTargets)
                {
                    if (!MotionCalculation.RemoteTargets.Any(i => i.Id == remoteTarget.RemoteTarget.Id))
                    {
                        remoteTarget.SaveChanges();
                        MotionCalculation.AddRemoteTarget(remoteTarget.RemoteTarget);
                        continue;
                    }

                    if (MotionCalculation.RemoteTargets.Any(i => i.Id == remoteTarget.RemoteTarget.Id && remoteTarget.HasChanges()))
                    {
                        remoteTarget.SaveChanges();
                        continue;
                    }
                }

                // Removals are collected first, so the model's collection is not modified while it
                // is being enumerated.
                var removedRemoteTargets = new List<RemoteTarget>();

                foreach (var originalRemoteTarget in MotionCalculation.RemoteTargets)
                {
                    if (!RemoteTargets.Any(j => j.RemoteTarget.Id == originalRemoteTarget.Id))
                    {
                        removedRemoteTargets.Add(originalRemoteTarget);
                    }
                }

                foreach (var removedRemoteTarget in removedRemoteTargets)
                {
                    MotionCalculation.RemoveRemoteTarget(removedRemoteTarget);
                }
            }

            // Called once after all updates, whether or not anything differed.
            MotionCalculation.NotifyConfigChanged();
        }

        /// <summary>
        /// Reloads from the model, which also rebuilds the target list. Targets removed in the view
        /// come back, and targets added in the view disappear.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel(MotionCalculation);
        }
    }

    internal static class RemoteTargetViewModelFactory
    {
        /// <summary>
        /// Chooses the view model by the runtime type of the target. Any other type, including
        /// null, throws ArgumentOutOfRangeException.
        /// </summary>
        public static RemoteTargetViewModel Create(RemoteTarget value)
        {
            if (value is StaticTarget)
            {
                return new StaticTargetViewModel(value as StaticTarget);
            }
            else if (value is DynamicTarget)
            {
                return new DynamicTargetViewModel(value as DynamicTarget);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// The base view model for one remote target. It keeps the wrapped target plus edited copies of
    /// name, description and the Z velocity RMS sample period, loads them in the constructor, and
    /// compares and reverts against the wrapped target. The sample period is clamped to between 15
    /// seconds and 30 minutes.
    /// </summary>
    internal abstract class RemoteTargetViewModel : SaveableScreen
    {
        protected RemoteTarget remoteTarget;
        private readonly TimeSpan MinZVelocityRmsSamplePeriod = TimeSpan.FromSeconds(15);
        private readonly TimeSpan MaxZVelocityRmsSamplePeriod = TimeSpan.FromMinutes(30);

        private string name;
        private string description;
        private TimeSpan bodyLinearZVelocityRmsSamplePeriod;

        /// <summary>
        /// A null target throws ArgumentNullException. Otherwise the edited fields are loaded
        /// straight away from the target.
        /// </summary>
        public RemoteTargetViewModel(RemoteTarget remoteTarget)
            : base(DialogButtons.OkCancel)
        {
            if (remoteTarget == null)
            {
                throw new ArgumentNullException();
            }

            this.remoteTarget = remoteTarget;
            UpdateFromModel(remoteTarget);
        }

        public RemoteTarget RemoteTarget
        {
            get
            {
                return remoteTarget;
            }
        }

        /// <summary>
        /// The change check uses the incoming value, but the stored value is that string passed
        /// through EnforceMaxLength with a limit of 50.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name != value)
                {
                    name = value.EnforceMaxLength(50);
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        /// <summary>
        /// The stored value is the incoming string passed through EnforceMaxLength with a limit of
        /// 256.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != value)
                {
                    description = value.EnforceMaxLength(256);
                    NotifyOfPropertyChange(() => Description);
                }
            }
        }

        /// <summary>
        /// Clamps into the bounds: 5 seconds becomes 15 seconds, 1 hour becomes 30 minutes, and 10
        /// minutes is kept. The change check uses the raw value, so setting 5 seconds when 15
        /// seconds is already held stores 15 seconds again and notifies again.
        /// </summary>
        public TimeSpan BodyLinearZVelocityRmsSamplePeriod
        {
            get
            {
                return bodyLinearZVelocityRmsSamplePeriod;
            }
            set
            {
                if (value != bodyLinearZVelocityRmsSamplePeriod)
                {
                    bodyLinearZVelocityRmsSamplePeriod = value.CompareTo(MinZVelocityRmsSamplePeriod) < 0 ? MinZVelocityRmsSamplePeriod :
                                                            value.CompareTo(MaxZVelocityRmsSamplePeriod) > 0 ? MaxZVelocityRmsSamplePeriod : value;
                    NotifyOfPropertyChange(() => BodyLinearZVelocityRmsSamplePeriod);
                }
            }
        }

        /// <summary>
        /// Both callers pass the wrapped target, which is the object read here. Loading goes
        /// through the setters, so limits apply. A model period of 10 seconds loads as 15 seconds,
        /// which makes HasChanges report true.
        /// </summary>
        private void UpdateFromModel(RemoteTarget value)
        {
            Name = remoteTarget.Name;
            Description = remoteTarget.Description;
            BodyLinearZVelocityRmsSamplePeriod = remoteTarget.BodyLinearZVelocityRmsSamplePeriod;
        }

        /// <summary>
        /// Returns true for a different instance or when any edited field differs from the given
        /// target. Because it is virtual, derived view models can compare more fields.
        /// </summary>
        public virtual bool HasRemoteTargetChanged(RemoteTarget value)
        {
            return
                   remoteTarget != value
                || Name != value.Name
                || Description != value.Description
                || BodyLinearZVelocityRmsSamplePeriod != value.BodyLinearZVelocityRmsSamplePeriod;
        }

        /// <summary>
        /// Compares the wrapped target with the edited fields. ConfigureRemoteMotionViewModel uses
        /// it to detect edits and to decide whether to save an existing target.
        /// </summary>
        public override bool HasChanges()
        {
            return remoteTarget.Name != name
                || remoteTarget.Description != description
                || remoteTarget.BodyLinearZVelocityRmsSamplePeriod != bodyLinearZVelocityRmsSamplePeriod;
        }

        /// <summary>
        /// Discards edits by reloading the fields from the wrapped target.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel(remoteTarget);
        }
    }
}
