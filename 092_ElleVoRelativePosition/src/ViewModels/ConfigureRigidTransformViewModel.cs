/*
 * Edits a rigid transform calculation's configuration in a dialog. UpdateFromModel runs on
 * initialisation and on revert. It builds a working Config from the calculation's config, resolves
 * the stored reference body state source through its property setter, and fills ReferencePoints
 * with one view model per configured reference point. HasChanges compares the working Config with
 * the calculation's config, and SaveChanges passes a new instance to the calculation and notifies
 * it. Write access follows the supervisor check made at construction.
 */
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using System.Windows.Input;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Commands;
using ElleVo.RelativePosition.Models;
using ElleVo.NavViewCore.Observations;
using Security = ElleVo.Common.Security;

namespace ElleVo.RelativePosition.ViewModels
{
  internal partial class ConfigureRigidTransformViewModel : SaveableScreen
    {
        private readonly RigidTransform calculation;
        private bool isReadOnly;
        private BodyStateDataSource referenceBodyStateDataSource;
        private RelayCommand addReferenceCommand;
        private RelayCommand removeReferenceCommand;

        public ConfigureRigidTransformViewModel(RigidTransform calculation, DialogButtons buttons)
            : base(buttons)
        {
            this.calculation = calculation;
            // The collection is created once and has no setter. UpdateFromModel therefore refills
            // it with Reset instead of swapping the instance, and bindings to it stay valid.
            this.ReferencePoints = new AddRangeObservableCollection<RigidTransformReferenceConfigViewModel>();
            this.isReadOnly = !Security.IsSupervisor;
        }

        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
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

        public IEnumerable<BodyStateDataSource> BodyStateDataSources
        {
            // Filters every registered data source by type, evaluated again on each read.
            get { return RealTimeObservationService.Instance.AllDataSources.OfType<BodyStateDataSource>(); }
        }

        public RigidTransformConfig Config
        {
            get;
            private set;
        }


        public DataSource ReferenceBodyStateDataSource
        {
            get { return this.referenceBodyStateDataSource; }
            set
            {
                if (this.referenceBodyStateDataSource != value)
                {
                    // A value that is not a BodyStateDataSource becomes null and leaves
                    // ReferenceBodyStateDataSourceId unchanged.
                    this.referenceBodyStateDataSource = value as BodyStateDataSource;
                    if (this.referenceBodyStateDataSource != null)
                    {
                        this.Config.ReferenceBodyStateDataSourceId = this.referenceBodyStateDataSource.Id;
                    }
                    NotifyOfPropertyChange(() => ReferenceBodyStateDataSource);
                }
            }
        }

        public AddRangeObservableCollection<RigidTransformReferenceConfigViewModel> ReferencePoints
        { get; }

        public ICommand AddReferenceCommand
        {
            get
            {
                // The command is created on first read and cached. Its can-execute delegate
                // returns true, so adding stays available even when IsReadOnly is set.
                return this.addReferenceCommand ?? (this.addReferenceCommand = new RelayCommand(
                   param => this.AddReferencePoint(),
                   param => true));
            }
        }

        public ICommand RemoveReferenceCommand
        {
            get
            {
                return this.removeReferenceCommand ?? (this.removeReferenceCommand = new RelayCommand(
                   param => this.RemoveReferencePoint(param as RigidTransformReferenceConfigViewModel),
                   param => true));
            }
        }


        protected override void OnInitialize()
        {
            this.UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            Config = new RigidTransformConfig(calculation.Config);

            ReferenceBodyStateDataSource =
                RealTimeObservationService.FindBodyStateDataSource(Config.ReferenceBodyStateDataSourceId);

            // Each reference point config in the new Config gets its own view model, and all
            // earlier entries are replaced.
            ReferencePoints.Reset(Config.ReferencePoints.Select(i => new RigidTransformReferenceConfigViewModel(i)));

            Refresh();
        }

        public override bool HasChanges()
        {
            return !(Config.Equals(calculation.Config));
        }

        public override void SaveChanges()
        {
            try
            {
                this.calculation.UpdateConfig(new RigidTransformConfig(Config));
                this.calculation.NotifyConfigChanged();
            }
            catch (Exception e)
            {
                // Failures are shown and then swallowed. The dialog keeps the unsaved Config.
                MessageBox.Show(e.Message);
            }
        }

        public override void RevertChanges()
        {
            this.UpdateFromModel();
        }
    }
}
