/*
 * Lets the user edit a pipelay simulation's settings on a working config built from the
 * simulation's own config, then push them back on Save or discard them on Revert. Adding or
 * removing an ROV or process entry changes both the working config's list and the matching
 * bindable collection, so the view and the config to be saved stay in step. Choosing a route
 * writes its id into the working config. A handler on the simulation's PropertyChanged mirrors
 * CurrentStation into ActualStation as a projected 2D value, and OnDispose detaches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Simulation.LocalizedResources;
using ElleVo.Simulation.Models;
using ElleVo.Geodetics.Extensions;
using System.ComponentModel;

namespace ElleVo.Simulation.ViewModels
{
    internal class SimulatedNmeaPipelayViewModel : BaseSimulationViewModel
    {
        #region Variables
        /// <summary>
        /// Held as IGuidanceRoute, so it becomes null when the assigned object is not a route.
        /// </summary>
        private IGuidanceRoute selectedRoute;
        private Common.Units.Length actualStation;
        private ICommand removeRovCommand;
        private ICommand removeProcessCommand;

        #endregion

        /// <summary>
        /// The collections must exist before UpdateFromModel runs, because it clears and refills
        /// them; the change handler is attached only after this first load.
        /// </summary>
        public SimulatedNmeaPipelayViewModel(SimulatedNmeaPipelay simStrategy, SimulationsViewModel parent)
            : base(parent)
        {
            SimulatedNmeaPipelay = simStrategy;

            Rovs = new Caliburn.Micro.BindableCollection<Rov>();
            ProcessStartInfos = new Caliburn.Micro.BindableCollection<ProcessStartInfoEx>();
            UserEnteredStation = Common.Units.Length.Empty;

            UpdateFromModel();

            SimulatedNmeaPipelay.PropertyChanged += SimulatedNmeaPipelayOnPropertyChanged;
        }

        #region Properties
        public SimulatedNmeaPipelay SimulatedNmeaPipelay { get; }
        /// <summary>
        /// Replaced with a new object on every UpdateFromModel, so a reference taken before Revert
        /// points to the discarded config.
        /// </summary>
        public SimulatedNmeaPipelayConfig PipelayConfig { get; private set; }
        public override ISimulationStrategy BaseSimStrategy
        {
            get { return SimulatedNmeaPipelay; }
        }

        public override string Name
        {
            get { return PipelayConfig.Name; }
            set { PipelayConfig.Name = value; }
        }

        /// <summary>
        /// Built anew from the guidance object service on each read and filtered to routes, so a
        /// lookup always sees the service's current items.
        /// </summary>
        public Caliburn.Micro.BindableCollection<IGuidanceObject> Routes
        {
            get
            {
                return new Caliburn.Micro.BindableCollection<IGuidanceObject>(
                    Caliburn.Micro.IoC.Get<IGuidanceObjectService>()
                    .AllItems.Where(i => i is IGuidanceRoute));
            }
        }

        public IGuidanceObject SelectedRoute
        {
            get { return selectedRoute as GuidanceObject; }
            // A null or non-route value clears the selection but leaves RouteId as it was; the
            // change notification is raised either way.
            set
            {
                selectedRoute = value as IGuidanceRoute;
                if (selectedRoute != null)
                {
                    PipelayConfig.RouteId = selectedRoute.Id;
                }
                RaisePropertyChanged("SelectedRoute");
            }
        }

        public Caliburn.Micro.BindableCollection<Rov> Rovs { get; }

        public Caliburn.Micro.BindableCollection<ProcessStartInfoEx> ProcessStartInfos { get; }

        public Common.Units.Length ActualStation
        {
            get
            {
                return actualStation;
            }
            private set
            {
                // Equal values return early so bindings get no redundant notification.
                if (actualStation == value)
                {
                    return;
                }
                actualStation = value;
                RaisePropertyChanged("ActualStation");
            }
        }

        /// <summary>
        /// Starts as Length.Empty and reaches the simulation only through UpdateCurrentCommand.
        /// </summary>
        public Common.Units.Length UserEnteredStation { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Only CurrentStation changes matter; the simulation's station is converted with
        /// ToProjected2D before display.
        /// </summary>
        private void SimulatedNmeaPipelayOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CurrentStation")
            {
                return;
            }
            ActualStation = SimulatedNmeaPipelay.CurrentStation.ToProjected2D();
        }

        #region Add Commands
        /// <summary>
        /// A new command is created on each read and can always execute.
        /// </summary>
        public ICommand AddRovCommand
        {
            get
            {
                return new RelayCommand(
                    param => AddRov(),
                    param => true);
            }
        }

        /// <summary>
        /// The same entry goes into the config list and the bound collection, so an edit made in
        /// the view changes the object that Save later sends.
        /// </summary>
        private void AddRov()
        {
            var entry = new Rov();
            PipelayConfig.Rovs.Add(entry);
            Rovs.Add(entry);
        }

        /// <summary>
        /// Created once and cached; the "as" cast gives null for a parameter that is not a Rov, so
        /// the command is disabled for it.
        /// </summary>
        public ICommand RemoveRovCommand
        {
            get
            {
                return removeRovCommand ??
                       (removeRovCommand = new RelayCommand(
                           param => RemoveRov(param as Rov),
                           param => CanRemoveRov(param as Rov)));
            }
        }

        protected void RemoveRov(Rov item)
        {
            // Removed from both lists so the saved config matches what the view shows.
            PipelayConfig.Rovs.Remove(item);
            Rovs.Remove(item);
        }

        protected bool CanRemoveRov(Rov item)
        {
            return item != null;
        }

        public ICommand AddProcessCommand
        {
            get
            {
                return new RelayCommand(
                    param => AddProcess(),
                    param => true);
            }
        }

        private void AddProcess()
        {
            var entry = new ProcessStartInfoEx();
            PipelayConfig.ProcessStartInfos.Add(entry);
            ProcessStartInfos.Add(entry);
        }

        /// <summary>
        /// Cached like RemoveRovCommand; a parameter that is not a ProcessStartInfoEx disables it.
        /// </summary>
        public ICommand RemoveProcessCommand
        {
            get
            {
                return removeProcessCommand ??
                       (removeProcessCommand = new RelayCommand(
                           param => RemoveProcess(param as ProcessStartInfoEx),
                           param => CanRemoveProcess(param as ProcessStartInfoEx)));
            }
        }

        protected void RemoveProcess(ProcessStartInfoEx item)
        {
            PipelayConfig.ProcessStartInfos.Remove(item);
            ProcessStartInfos.Remove(item);
        }

        protected bool CanRemoveProcess(ProcessStartInfoEx item)
        {
            return item != null;
        }

        #endregion //Add Commands

        #region "Station Commands"
        public ICommand ResetToStartCommand
        {
            get
            {
                return new RelayCommand(
                    param => ResetToStart(),
                    param => true);
            }
        }

        /// <summary>
        /// Acts on the simulation at once, without going through Save.
        /// </summary>
        private void ResetToStart()
        {
            SimulatedNmeaPipelay.ResetSimulation();
        }

        public ICommand UpdateCurrentCommand
        {
            get
            {
                return new RelayCommand(
                    param => UpdateCurrent(),
                    param => true);
            }
        }

        /// <summary>
        /// An invalid station, such as the initial Empty value, is ignored without any message.
        /// </summary>
        private void UpdateCurrent()
        {
            if (UserEnteredStation.IsValid)
            {
                SimulatedNmeaPipelay.CurrentStation = UserEnteredStation;
            }
        }
        #endregion

        #region Model Commands
        /// <summary>
        /// Order matters: the config is rebuilt first, then the lists are refilled from it, then
        /// the route is looked up by the config's RouteId. When no route matches, SelectedRoute
        /// becomes null and RouteId keeps its stored value.
        /// </summary>
        private void UpdateFromModel()
        {
            PipelayConfig = new SimulatedNmeaPipelayConfig(SimulatedNmeaPipelay.Config);

            Rovs.Clear();
            Rovs.AddRange(PipelayConfig.Rovs);

            ProcessStartInfos.Clear();
            ProcessStartInfos.AddRange(PipelayConfig.ProcessStartInfos);

            SelectedRoute =
                Routes.FirstOrDefault(i => i.Id == PipelayConfig.RouteId);

        }

        /// <summary>
        /// Answering Yes passes true as the reset flag. The simulation receives a new config built
        /// from the working one, not the working instance itself.
        /// </summary>
        public override void Save()
        {
            var res = MessageBox.Show("Reset simulation?", "Reset", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxButton.No);
            
            SimulatedNmeaPipelay.UpdateConfig(new SimulatedNmeaPipelayConfig(PipelayConfig), res == MessageBoxResult.Yes);
        }
        /// <summary>
        /// Save is enabled while the working config differs, by Equals, from the simulation's
        /// config.
        /// </summary>
        public override bool CanSave => !PipelayConfig.Equals(SimulatedNmeaPipelay.Config);

        public override void Revert()
        {
            UpdateFromModel();
        }

        /// <summary>
        /// Detaching the handler stops the simulation's event from holding a reference to this view
        /// model.
        /// </summary>
        protected override void OnDispose()
        {
            SimulatedNmeaPipelay.PropertyChanged -= SimulatedNmeaPipelayOnPropertyChanged;
            base.OnDispose();
        }
        #endregion Model Commands
        #endregion Methods
    }
}
