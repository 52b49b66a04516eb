/*
 * Configures a RigidTransformLocal calculation through a list of reference pairs. Each pair is
 * wrapped by RigidTransformLocalReferenceConfigViewModel, which finds a lever-arm data source by
 * Crs1ReferenceId and a guidance point by Crs2ReferenceId, and writes the chosen ids back.
 * ConfigureRigidTransformLocalViewModel holds a copy of the calculation's config and rebuilds
 * ReferencePoints from that copy on initialize and on revert. The wrappers hold the reference
 * configs taken from the copy, so selections change the copy, not the live config. Saving passes a
 * further copy to the calculation; the add and remove commands call AddReferencePoint and
 * RemoveReferencePoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.RelativePosition.Models;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Commands;
using ElleVo.Guidance.Models;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Guidance;
using System.Windows.Input;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.RelativePosition.ViewModels
{
    /// <summary>
    /// Wraps one RigidTransformLocalReferenceConfig without copying it, so its setters change the
    /// object the parent screen's Config holds.
    /// </summary>
    internal class RigidTransformLocalReferenceConfigViewModel : BindableObject
    {
        #region Fields

        private DataSource<LeverArmObservation> leverArmDataSource;
        private IGuidancePoint referencePoint;

        #endregion Fields

        #region Constructors

        public RigidTransformLocalReferenceConfigViewModel(RigidTransformLocalReferenceConfig config)
        {
            Config = config;
            // Set through the setter, so a found source rewrites the same Id. When the lookup
            // fails, the value is null and Crs1ReferenceId stays as stored.
            LeverArmDataSource = RealTimeObservationService.FindDataSource<LeverArmObservation>(Config.Crs1ReferenceId);
            // The guidance point comes from a static lookup on RigidTransformLocalReference, keyed
            // by the second CRS id.
            ReferencePoint = RigidTransformLocalReference.FindGuidancePoint(Config.Crs2ReferenceId);
        }

        #endregion Constructors

        #region Properties

        public RigidTransformLocalReferenceConfig Config { get; }

        public IEnumerable<DataSource> LeverArmDataSources
        {
            get { return RealTimeObservationService.Instance.AllDataSourcesOfType<LeverArmObservation>(); }
        }

        public DataSource LeverArmDataSource
        {
            get
            {
                return leverArmDataSource;
            }

            set
            {
                if (leverArmDataSource != value)
                {
                    // A value that is not a lever-arm source becomes null, and Crs1ReferenceId
                    // keeps its earlier value.
                    leverArmDataSource = value as DataSource<LeverArmObservation>;
                    if (leverArmDataSource is not null)
                    {
                        Config.Crs1ReferenceId = leverArmDataSource.Id;
                    }

                    NotifyOfPropertyChange(nameof(LeverArmDataSource));
                }
            }
        }

        public IEnumerable<IGuidanceObject> GuidancePoints
        {
            get
            {
                // Resolves the service on each get and keeps only items that are guidance points.
                return IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidancePoint);
            }
        }

        public IGuidancePoint ReferencePoint
        {
            get
            {
                return referencePoint;
            }

            set
            {
                // Interface operands, so this is a reference comparison; picking the same point
                // again does nothing.
                if (referencePoint != value)
                {
                    referencePoint = value;
                    // Clearing the selection leaves Crs2ReferenceId unchanged.
                    if (referencePoint != null)
                    {
                        Config.Crs2ReferenceId = referencePoint.Id;
                    }

                    NotifyOfPropertyChange(nameof(ReferencePoint));
                }
            }
        }

        #endregion Properties
    }

    internal partial class ConfigureRigidTransformLocalViewModel : SaveableScreen
    {
        #region Fields

        private readonly RigidTransformLocal calculation;
        private bool isReadOnly;
        private RelayCommand addReferenceCommand;
        private RelayCommand removeReferenceCommand;

        #endregion Fields

        #region Constructors

        public ConfigureRigidTransformLocalViewModel(RigidTransformLocal calculation, DialogButtons buttons)
            : base(buttons)
        {
            this.calculation = calculation;
            // Created once and never replaced, so the view binds to a single instance;
            // UpdateFromModel only swaps its contents.
            ReferencePoints = new AddRangeObservableCollection<RigidTransformLocalReferenceConfigViewModel>();
            isReadOnly = !Security.IsSupervisor;
        }

        #endregion Constructors

        #region Methods

        protected override void OnInitialize()
        {
            UpdateFromModel();

            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // A working copy; HasChanges compares it with calculation.Config.
            Config = new RigidTransformLocalConfig(calculation.Config);
            // One new wrapper per reference config in the new copy. Wrappers kept from before a
            // revert would edit a discarded config.
            ReferencePoints.Reset(Config.ReferencePoints.Select(i => new RigidTransformLocalReferenceConfigViewModel(i)));
            // Makes bound views re-read Name and Config after the swap.
            Refresh();
        }

        /// <summary>
        /// Determine whether changes have been made.
        /// </summary>
        /// <returns><c>True</c> if a new configuration is different.</returns>
        public override bool HasChanges()
        {
            return !Config.Equals(calculation.Config);
        }

        /// <summary>
        /// Save configuration change.
        /// </summary>
        public override void SaveChanges()
        {
            try
            {
                // Another copy, so later edits on this screen do not reach the calculation before
                // the next save.
                calculation.UpdateConfig(new RigidTransformLocalConfig(Config));
                calculation.NotifyConfigChanged();
            }
            catch (Exception ex)
            {
                // Exceptions from either call are shown as a message, and the edited Config is
                // kept.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Revert to existing configuration.
        /// </summary>
        public override void RevertChanges()
        {
            // Discards edits by copying the live config again and rebuilding the wrappers.
            UpdateFromModel();
        }

        /// <summary>
        /// Indicates whether the configuration may be edited.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    NotifyOfPropertyChange();
                    // IsEnabled is computed from isReadOnly and must be notified with it.
                    NotifyOfPropertyChange(() => IsEnabled);
                }
            }
        }

        /// <summary>
        /// Indicates whether the configuration may not be edited.
        /// </summary>
        public bool IsEnabled
        {
            get { return !isReadOnly; }
        }

        public string Name
        {
            get { return Config.Name; }
        }

        public RigidTransformLocalConfig Config { get; private set; }

        public AddRangeObservableCollection<RigidTransformLocalReferenceConfigViewModel> ReferencePoints { get; }

        public ICommand AddReferenceCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                return addReferenceCommand ?? (addReferenceCommand =
                    new RelayCommand(
                        param =>
                        {
                            AddReferencePoint();
                        },
                        param => true));
            }
        }

        public ICommand RemoveReferenceCommand
        {
            get
            {
                return removeReferenceCommand ?? (removeReferenceCommand =
                    new RelayCommand(
                        param =>
                        {
                            // The parameter is cast with 'as'; anything that is not a reference
                            // wrapper arrives as null.
                            RemoveReferencePoint(param as RigidTransformLocalReferenceConfigViewModel);
                        },
                        param => true));
            }
        }

        #endregion Methods
    }
}
