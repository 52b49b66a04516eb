/*
 * Backs the Simulations tool pane. It keeps one BaseSimulationViewModel per simulation in
 * SimulationModule, stays in step with the module through its CollectionChanged event, and tracks
 * the selected one. Save, Cancel and Delete act on the selected view model. Add creates a strategy
 * of the chosen type by reflection and hands it to the module; any resulting view model arrives
 * through OnSimulationCollectionChanged, not from AddSimulation. Closing the pane unsubscribes
 * from the module and disposes every view model it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Simulation.Events;
using ElleVo.Simulation.Models;
using System.Diagnostics;
using System.Windows;

namespace ElleVo.Simulation.ViewModels
{
    public class SimulationsViewModel : Tool
    {
        #region Fields

        private BaseSimulationViewModel selectedVm;
        private RelayCommand saveCommand;
        private RelayCommand cancelCommand;
        private Type selectedType;
        #endregion

        #region Constructor

        public SimulationsViewModel(SimulationModule simulationModule)
        {
            DisplayName = "Simulations";
            SimulationModule = simulationModule;
            SimulationVMs = new BindableCollection<BaseSimulationViewModel>();

            // add views for pre-existing simulations
            foreach (var sim in simulationModule.Simulations)
            {
                // Create can return null; those simulations get no entry in the list.
                var viewModel = BaseSimulationViewModel.Create(sim.SimulationStrategy, this);
                if (viewModel != null)
                    SimulationVMs.Add(viewModel);
            }

            if (SimulationVMs.Count > 0)
                SelectedVm = SimulationVMs.First();

            // Defaults the add-type choice to the first entry of NewItemTypes, the circle
            // simulation.
            SelectedType = NewItemTypes.First().Item1;

            // Removed again in OnDeactivate on close. While subscribed, the module's event holds a
            // reference to this view model.
            SimulationModule.CollectionChanged += OnSimulationCollectionChanged;
        }

        private SimulationModule SimulationModule { get; }

        #endregion

        #region Public Properties

        public BindableCollection<BaseSimulationViewModel> SimulationVMs { get; protected set; }

        #endregion

        #region Public Functions

        /// <summary>
        /// Gets or sets currently selected view model
        /// </summary>
        public BaseSimulationViewModel SelectedVm
        {
            get => selectedVm;
            set
            {
                if (value != selectedVm)
                {
                    selectedVm = value;
                    NotifyOfPropertyChange("SelectedVm");
                }
            }
        }
        /// <summary>
        /// Removals are handled before additions. Each added view model becomes selected, so a
        /// batch of several leaves the last one selected.
        /// </summary>
        private void OnSimulationCollectionChanged(object sender, SimulationCollectionChangedEventArgs e)
        {
            if (e.ItemsRemoved != null)
            {
                foreach (var item in e.ItemsRemoved)
                {
                    // Matched by comparing each view model's BaseSimStrategy with the removed
                    // item's SimulationStrategy; items with no match are ignored.
                    var viewModelToRemove = SimulationVMs.FirstOrDefault(i => i.BaseSimStrategy == item.SimulationStrategy);
                    if (viewModelToRemove != null)
                    {
                        // SelectedVm is not changed here, so it can still refer to a view model
                        // that was just removed.
                        SimulationVMs.Remove(viewModelToRemove);
                    }
                }
            }
            if (e.ItemsAdded != null)
            {
                foreach (var item in e.ItemsAdded)
                {
                    var viewModel = BaseSimulationViewModel.Create(item.SimulationStrategy, this);
                    if (viewModel != null)
                    {
                        SimulationVMs.Add(viewModel);
                        SelectedVm = viewModel;
                    }
                }
            }
        }

        /// <summary>
        /// Gets command to save the currently selected view
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // Built once on first access and reused; the can-execute delegate re-evaluates
                // CanSave on each query.
                return saveCommand ??
                (saveCommand = new RelayCommand(param =>
                {
                    Save();
                },
                param =>
                {
                    return CanSave();
                }));
            }
        }

        private void Save()
        {
            if (selectedVm == null)
                return;

            // Runs before SaveConfig, so whatever the view model commits is present when the
            // module writes its configuration.
            selectedVm.Save();
            SimulationModule.SaveConfig();
        }

        private bool CanSave()
        {
            return selectedVm != null && selectedVm.CanSave;
        }

        /// <summary>
        /// Gets command to cancel any changes to the currently selected view
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ??
                (cancelCommand = new RelayCommand(param =>
                {
                    Cancel();
                },
                param =>
                {
                    return CanCancel();
                }));
            }
        }

        private void Cancel()
        {
            selectedVm?.Revert();
        }

        private bool CanCancel()
        {
            // Uses the same CanSave test as CanSave(), so Cancel is enabled exactly when Save is.
            return selectedVm != null && selectedVm.CanSave;
        }

        /// <summary>
        /// A fresh iterator on each enumeration. Its order sets the list order shown to the user
        /// and the default chosen by First() in the constructor.
        /// </summary>
        public IEnumerable<TupleEx<Type,string>> NewItemTypes
        {
            get
            {
                yield return TupleEx.Create(typeof(SimulatedGeographic2DCircle), "Simulated Circle");
                yield return TupleEx.Create(typeof(SimulatedGeographic2DEllipse), "Simulated Ellipse");
                yield return TupleEx.Create(typeof(SimulatedGeographic2DTrajectory), "Simulated Trajectory");
                yield return TupleEx.Create(typeof(SimulatedGeographic2DRouteFollow), "Simulated Route Tracking");
                yield return TupleEx.Create(typeof(SimulatedNmeaPipelay), "Simulated Pipelay (NMEA)");
                yield return TupleEx.Create(typeof(SimulatedElevation), "Simulated Elevation");
                yield return TupleEx.Create(typeof(SimulatedForce), "Simulated Force");
                yield return TupleEx.Create(typeof(SimulatedHeadingRotation), "Simulated Heading");
                yield return TupleEx.Create(typeof(SimulatedAngle), "Simulated Angle");
                yield return TupleEx.Create(typeof(SimulatedSuperimposedMotion), "Superimposed Motion");
                yield return TupleEx.Create(typeof(SimulatedUsbl), "Simulated USBL");
                yield return TupleEx.Create(typeof(SimulatedVelocityHorizontal), "Simulated Velocity");
                yield return TupleEx.Create(typeof(SimulatedDistance), "Simulated Distance");
                yield return TupleEx.Create(typeof(SimulatedImu), "Simulated IMU");
                yield return TupleEx.Create(typeof(SimulatedTotalStation), "Simulated Total Station");
                yield return TupleEx.Create(typeof(SimulatedUsblCal), "Simulated USBL Cal");
                yield return TupleEx.Create(typeof(SimulatedPressure), "Simulated Pressure");
                yield return TupleEx.Create(typeof(SimulatedLookupPipelay), "Simulated Lookup Pipelay");
            }
        }

        public Type SelectedType
        {
            get => selectedType;
            set
            {
                // Raises the change on every assignment, even when the value is unchanged.
                selectedType = value; NotifyOfPropertyChange("SelectedType");
            }
        }

        public ICommand AddSimulationCommand
        {
            get
            {
                return addSimulationCommand ??
                (addSimulationCommand = new DelegateCommand<Type>(AddSimulation,
                    param =>
                    {
                        // Always executable. The type to create comes from the command parameter,
                        // not from SelectedType.
                        return true;
                    }));
            }
        }
        /// <summary>
        /// Lazily filled backing field for AddSimulationCommand.
        /// </summary>
        public DelegateCommand<Type> addSimulationCommand;

        private void AddSimulation(Type type)
        {
            try
            {
                // Needs a public parameterless constructor. A type that is not an
                // ISimulationStrategy is silently ignored. A null type or a failed construction
                // throws and is caught below, where it is only traced.
                if (Activator.CreateInstance(type) is ISimulationStrategy newItem)
                    SimulationModule.AddSimulation(newItem);
            }
            catch (Exception exp)
            {
                Trace.WriteLine($"Failed to create new simulation: {exp.Message}");
            }
        }

        public ICommand DeleteSimulationCommand
        {
            get
            {
                return deleteSimulationCommand ??
                (deleteSimulationCommand = new RelayCommand(param =>
                    {
                        DeleteSimulation(SelectedVm);
                    },
                    param => SelectedVm != null));
            }
        }
        private RelayCommand deleteSimulationCommand;

        private void DeleteSimulation(BaseSimulationViewModel item)
        {
            if (item == null)
                return;

            try
            {
                // The module's entry is found by Id. The view model is disposed whether or not a
                // matching entry was found.
                var source = SimulationModule.Simulations.FirstOrDefault(i => i.Id == item.BaseSimStrategy.Id);
                if (source != null)
                    SimulationModule.Remove(source);
                item.Dispose();
            }
            catch(Exception e)
            {
                Trace.WriteLine($"Failed to remove simulation: {e.Message}");
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Only a real close unsubscribes and disposes. A deactivation without close keeps the
            // view models and the subscription alive.
            if (close)
            {
                SimulationModule.CollectionChanged -= OnSimulationCollectionChanged;
                foreach (var vm in SimulationVMs)
                {
                    vm.Dispose();
                }
            }
            base.OnDeactivate(close);
        }

        public override PaneLocation PreferredLocation => PaneLocation.Dockable;

        #endregion
    }
}
