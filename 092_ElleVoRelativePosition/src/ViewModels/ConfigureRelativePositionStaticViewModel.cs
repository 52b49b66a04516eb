/*
 * Edits the configuration of a static relative-position calculation in a dialog without touching
 * the calculation until saved. OnInitialize calls UpdateFromModel, which builds a working Config
 * from the calculation's config. It then resolves the stored data source id and guidance point ids
 * into objects through the property setters, which write the ids back into Config, and rebuilds
 * the target editor. HasChanges compares the working Config with the calculation's config,
 * SaveChanges hands the calculation a new instance and notifies it, and RevertChanges reruns
 * UpdateFromModel. Editing is read-only unless the user is a supervisor at construction.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Guidance.Models;
using Security = ElleVo.Common.Security;
using ElleVo.RelativePosition.Models;
using ElleVo.Calculations;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.ViewModels;

namespace ElleVo.RelativePosition.ViewModels
{
    internal class ConfigureRelativePositionStaticViewModel : SaveableScreen
    {
        /// <summary>
        /// This calculation's Config is the baseline for HasChanges and the receiver of
        /// SaveChanges. The field is never replaced.
        /// </summary>
        private readonly RelativePositionStatic calculation;
        private bool isReadOnly;
        private DataSource<TotalStationObservation> totalStationDataSource;
        private IGuidancePoint backsight;
        private IGuidancePoint occupation;

        public ConfigureRelativePositionStaticViewModel(RelativePositionStatic calculation, DialogButtons buttons)
            : base(buttons)
        {
            this.calculation = calculation;
            // This editor is bound to the calculation's own config until UpdateFromModel rebuilds
            // it against the working Config.
            TargetManagerVM = TargetManagerViewModel<TargetConfig>.Create(this.calculation.Config);
            // The role is checked only once, here. A later role change reaches this view model
            // only if IsReadOnly is set.
            this.isReadOnly = !Security.IsSupervisor;
        }

        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                // IsEnabled is derived from this flag, so both notifications are raised, and only
                // when the value actually changes.
                if (value != this.isReadOnly)
                {
                    this.isReadOnly = value;
                    NotifyOfPropertyChange(() => IsReadOnly);
                    NotifyOfPropertyChange(() => IsEnabled);
                }
            }
        }

        public bool IsEnabled
        {
            get { return !isReadOnly; }
        }

        public string Name
        {
            get { return Config.Name; }
        }

        /// <summary>
        /// Config is null until UpdateFromModel runs, so Name and the three selection setters
        /// depend on OnInitialize having been called first.
        /// </summary>
        public RelativePositionStaticConfig Config
        {
            get;
            private set;
        }

        public IEnumerable<DataSource> TotalStationDataSources
        {
            get { return RealTimeObservationService.Instance.AllDataSourcesOfType<TotalStationObservation>(); }
        }

        public DataSource TotalStationDataSource
        {
            get { return this.totalStationDataSource; }
            set
            {
                // The comparison uses the uncast value. A source of another observation type
                // becomes null through the as cast, leaves TotalStationDataSourceId unchanged and
                // still raises the notification.
                if (this.totalStationDataSource != value)
                {
                    this.totalStationDataSource = value as DataSource<TotalStationObservation>;
                    if (this.totalStationDataSource != null)
                    {
                        this.Config.TotalStationDataSourceId = this.totalStationDataSource.Id;
                    }
                    NotifyOfPropertyChange(() => TotalStationDataSource);
                }
            }
        }

        public IEnumerable<IGuidanceObject> GuidancePoints
        {
            // The guidance object service is queried again on every read, keeping only points.
            get { return IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidancePoint); }
        }

        public IGuidancePoint Backsight
        {
            get { return this.backsight; }
            set
            {
                if (this.backsight != value)
                {
                    this.backsight = value;
                    // Clearing the point, or a lookup that finds no point during UpdateFromModel,
                    // keeps the previous BacksightGuidancePointId in the config.
                    if (this.backsight != null)
                    {
                        this.Config.BacksightGuidancePointId = this.backsight.Id;
                    }
                    NotifyOfPropertyChange(() => Backsight);
                }
            }
        }

        public IGuidancePoint Occupation
        {
            get { return this.occupation; }
            set
            {
                if (this.occupation != value)
                {
                    this.occupation = value;
                    // Same as Backsight: a null point keeps the previous id.
                    if (this.occupation != null)
                    {
                        this.Config.OccupationGuidancePointId = this.occupation.Id;
                    }
                    NotifyOfPropertyChange(() => Occupation);
                }
            }
        }

        public BindableObject TargetManagerVM { get; set; }

        protected override void OnInitialize()
        {
            this.UpdateFromModel();

            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // A new config object is built from the calculation's config, so dialog edits stay off
            // the calculation until SaveChanges.
            Config = new RelativePositionStaticConfig(calculation.Config);

            // Assigning through the properties writes each found id back into Config and raises
            // the notifications. A lookup that returns null keeps the stored id.
            this.TotalStationDataSource =
                RealTimeObservationService.FindDataSource<TotalStationObservation>(Config.TotalStationDataSourceId);

            this.Backsight = RelativePositionStatic.FindGuidancePoint(Config.BacksightGuidancePointId);
            this.Occupation = RelativePositionStatic.FindGuidancePoint(Config.OccupationGuidancePointId);

            // The editor is rebuilt so that it works on the working Config instead of the
            // calculation's config.
            TargetManagerVM = TargetManagerViewModel<TargetConfig>.Create(this.Config);

            // Raises change notification for every property so that bindings pick up the new
            // Config and Name.
            Refresh();
        }

        public override bool HasChanges()
        {
            // This relies on the config type's Equals. A result of true means the working copy
            // differs from the calculation's config.
            return !(Config.Equals(calculation.Config));
        }

        public override void SaveChanges()
        {
            try
            {
                // A separate instance is passed, so later edits in this dialog do not reach the
                // calculation until the next save.
                this.calculation.UpdateConfig(new RelativePositionStaticConfig(Config));
                this.calculation.NotifyConfigChanged();
            }
            catch (Exception e)
            {
                // Any exception from the update or the notification is shown and then swallowed.
                // The working Config keeps the edits.
                MessageBox.Show(e.Message);
            }
        }

        public override void RevertChanges()
        {
            // Discards the edits by rebuilding everything from the calculation's current config.
            this.UpdateFromModel();
        }
    }
}
