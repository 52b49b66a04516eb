/*
 * Defines a generic base view model for editing an observation provider whose observations are of
 * type T. It holds the provider and a read-only flag, and exposes lazily built RelayCommands whose
 * execute and can-execute delegates call abstract or virtual members that derived classes supply.
 * It also builds the list of real-time data sources a user may pick. That list is taken from
 * RealTimeObservationService, filtered by observation type, and excludes sources on the provider's
 * own calculation branch or already in use.
 */
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Calculations.ViewModels
{
    public abstract class EditObservationProviderViewModel<T> : ViewModelBase where T : Observation
    {
        #region Fields

        private ObservationProvider<T> observationProvider;
        private bool isReadOnly;
        private RelayCommand addSimulatedObservationCommand;
        private RelayCommand addRealTimeObservationCommand;
        private RelayCommand removeObservationCommand;
        private RelayCommand moveUpCommand;
        private RelayCommand moveDownCommand;

        #endregion

        #region Construction

        public EditObservationProviderViewModel(ObservationProvider<T> observationProvider)
        {
            // Going through the property setter means the virtual OnObservationProviderChanged
            // hook runs here, before any derived constructor body has run.
            ObservationProvider = observationProvider;
        }

        #endregion

        #region Protected Methods

        protected ObservationProvider<T> ObservationProvider
        {
            get => observationProvider;
            // There is no equality check, so assigning the same provider still calls the hook.
            set
            {
                observationProvider = value;
                OnObservationProviderChanged();
            }
        }

        /// <summary>
        /// These display properties default to hidden columns and standard headers; derived classes
        /// override them to show C-O or sensor offset columns.
        /// </summary>
        public virtual Visibility HasCMinusO => Visibility.Hidden;

        public virtual string CMinusOHeader => Strings.C_O;

        public virtual Visibility HasCMinusO1 => Visibility.Hidden;

        public virtual string CMinusOHeader1 => Strings.RollC_O;

        public virtual Visibility HasSensorOffset => Visibility.Hidden;

        /// <summary>
        /// IsEnabled is derived from this flag, so both change notifications are raised together.
        /// </summary>
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    OnPropertyChanged(nameof(IsReadOnly));
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public bool IsEnabled => !isReadOnly;

        /// <summary>
        /// With this default of false, no source is excluded as already in use unless a derived
        /// class overrides it.
        /// </summary>
        protected virtual bool InUse(DataSource dataSource) => false;
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns top-level service data sources that contain at least one source of the given
        /// observation type. Each is turned into a hierarchy item wired to
        /// AddRealTimeObservationCommand.
        /// </summary>
        protected List<ObservationSource> GetAvailableObservationSourceList(Type observationType)
        {
            var calculationDataSource = ObservationProvider.DataSource.Parent;
            // Climbs from the provider's parent until it reaches a source at Level 1 or lower, or
            // one without a parent. For example, parents at Levels 3, 2 and 1 end the walk at the
            // Level 1 ancestor.
            if (calculationDataSource != null)
            {
                while (calculationDataSource.Level > 1 && calculationDataSource.Parent != null)
                {
                    calculationDataSource = calculationDataSource.Parent;
                }
            }
            else
            {
                // A provider whose data source has no parent is treated as its own calculation
                // root.
                calculationDataSource = ObservationProvider.DataSource;
            }

            // An item can be chosen only if its type matches, it is not on the calculation's own
            // branch, and InUse reports false.
            bool SelectionPredicate(DataSource ds) => ds.ObservationType == observationType && !ObservationHelpers.IsOnBranch(ds, calculationDataSource) && !InUse(ds);

            // Selectability checks the type alone, so items that cannot be chosen can still be
            // shown as selectable entries.
            bool SelectablePredicate(DataSource ds) => ds.ObservationType == observationType;

            // Top-level entries with no selectable item anywhere in their hierarchy are dropped
            // after the items are built.
            var result = RealTimeObservationService.Instance.DataSources
                .Where(i => i.All.Any(ds => ds.ObservationType == observationType))
                .Select(item => ObservationHelpers.CreateItem(item, SelectionPredicate, SelectablePredicate, AddRealTimeObservationCommand)).Where(i => i.AllItemsInHierarchy.Any(j => j.IsSelectable));

            return result.ToList();
        }
        #endregion

        #region Commands

        public ICommand AddSimulatedObservationCommand
        {
            get
            {
                // The parameter is cast with as, so a non-Type parameter reaches both delegates as
                // null.
                addSimulatedObservationCommand ??= new RelayCommand(param => AddSimulatedObservation(param as Type), param => CanAddSimulatedObservation(param as Type));
                return addSimulatedObservationCommand;
            }
        }

        public abstract IEnumerable<ObservationSource> AvailableSources { get; }

        protected abstract void AddSimulatedObservation(Type type);

        protected abstract bool CanAddSimulatedObservation(Type type);

        public ICommand AddRealTimeObservationCommand
        {
            get
            {
                addRealTimeObservationCommand ??= new RelayCommand(param => AddRealTimeObservation(param as DataSource<T>), param => CanAddRealTimeObservation(param as DataSource<T>));
                return addRealTimeObservationCommand;
            }
        }

        /// <summary>
        /// The base implementation only refreshes AvailableSources; an override that skips calling
        /// base leaves the source list stale.
        /// </summary>
        protected virtual void AddRealTimeObservation(DataSource<T> dataSource)
        {
            base.RaisePropertyChanged(nameof(AvailableSources));
        }

        protected abstract bool CanAddRealTimeObservation(DataSource<T> dataSource);

        public ICommand RemoveObservationCommand
        {
            get
            {
                // AvailableSources is re-raised after removal so the removed source can reappear
                // in the pick list.
                removeObservationCommand ??= new RelayCommand(param => { RemoveObservation(); base.RaisePropertyChanged(nameof(AvailableSources)); }, param => CanRemoveObservation);
                return removeObservationCommand;
            }
        }

        protected abstract void RemoveObservation();

        protected abstract bool CanRemoveObservation { get; }

        public ICommand MoveUpCommand
        {
            get
            {
                moveUpCommand ??= new RelayCommand(param => MoveUp(), param => CanMoveUp);
                return moveUpCommand;
            }
        }

        protected abstract void MoveUp();

        protected abstract bool CanMoveUp { get; }

        public ICommand MoveDownCommand
        {
            get
            {
                moveDownCommand ??= new RelayCommand(param => MoveDown(), param => CanMoveDown);
                return moveDownCommand;
            }
        }

        protected abstract void MoveDown();

        protected abstract bool CanMoveDown { get; }

        /// <summary>
        /// Empty by default; called from the ObservationProvider setter on every assignment.
        /// </summary>
        protected virtual void OnObservationProviderChanged()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The defaults do nothing, and CanSave is false, so saving is disabled unless a derived
        /// class overrides these.
        /// </summary>
        public virtual void Save()
        {
        }

        public virtual bool CanSave => false;

        public virtual void Revert()
        {
        }

        #endregion
    }
}
