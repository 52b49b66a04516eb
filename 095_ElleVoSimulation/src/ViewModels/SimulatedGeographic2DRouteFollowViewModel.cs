/*
 * Keeps an editable copy of a route-follow simulation's settings and writes it back on request.
 * Assigning SimStrategy loads every local field from the strategy. Most property setters then
 * change only those local fields and raise change notifications, and Save copies them back into
 * the strategy. CanSave reports whether any local field differs from the strategy, and Revert
 * reloads the fields by assigning the same strategy again. The speed-step commands are the
 * exception: they write the strategy and the local speed together, so the step applies at once.
 * Routes is rebuilt on each read from the guidance-object service, with GuidanceRoute.None listed
 * first.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using Caliburn.Micro;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Guidance.Models;
using ElleVo.Simulation.Models;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ElleVo.Simulation.ViewModels
{
    class SimulatedGeographic2DRouteFollowViewModel : BaseSimulationViewModel
    {
        #region Constructor
        static Speed SpeedInc = Speed.FromMetersPerSecond(0.1);
        static Angle HeadingInc = Angle.FromDegrees(1);
        
        /// <summary>
        /// The SimStrategy setter runs first and fills every local field, so TypeName can then be
        /// read through SimStrategy.
        /// </summary>
        public SimulatedGeographic2DRouteFollowViewModel(SimulatedGeographic2DRouteFollow simStrategy, SimulationsViewModel parent) : base(parent)
        {        
            SimStrategy = simStrategy;
            TypeName = SimStrategy.TypeName;
       }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Exposes the wrapped strategy to the base class through the common ISimulationStrategy
        /// interface.
        /// </summary>
        public override ISimulationStrategy BaseSimStrategy { get { return this.SimStrategy; } }

        SimulatedGeographic2DRouteFollow simStrategy;

        /// <summary>
        /// The underlying simulation strategy.
        /// </summary>
        public SimulatedGeographic2DRouteFollow SimStrategy
        {
            get { return simStrategy; }
            // There is no equality check here, so assigning the current instance again still
            // reloads every field from the strategy. Revert relies on this. Only Speed and the
            // guarded Length and Angle properties skip the notification when the value is
            // unchanged.
            protected set
            {
                simStrategy = value;
                Name = simStrategy.Name;
                Speed = simStrategy.Speed;
                SpeedNoise = simStrategy.SpeedNoise;
                // A route that is not a GuidanceObject, or a null route, becomes
                // GuidanceRoute.None. This gives the route selector an entry that matches the
                // first item of Routes.
                SelectedRoute = simStrategy.Route as GuidanceObject ?? GuidanceRoute.None; ;
                StartStation = simStrategy.StartStation;
                // CurrentStation is loaded here for display only. Save does not write it back and
                // CanSave does not compare it.
                this.CurrentStation = simStrategy.CurrentStation;
                this.OfflineDistance = simStrategy.OfflineDistance;
                this.PeakOfflineDistance = simStrategy.PeakOfflineDistance;
                this.PositionNoise = simStrategy.PositionNoise;
                this.Layback = simStrategy.Layback;
                this.LaybackHeadingOffset = simStrategy.LaybackHeadingOffset;
                this.HeadingRateNoise = simStrategy.HeadingRateNoise;

            }

        }

        /// <summary>
        /// This is a local copy. The setter has no equality guard, so it raises a notification on
        /// every assignment, and the value reaches the strategy only through Save.
        /// </summary>
        Speed speedNoise;
        /// <summary>
        /// Noise associated with measured relative velocity.
        /// </summary>
        public Speed SpeedNoise
        {
            get { return speedNoise; }
            set
            {
                speedNoise = value;
                RaisePropertyChanged("SpeedNoise");
            }
        }

        AngularVelocity headingRateNoise;
        /// <summary>
        /// Noise associated with measured heading rate.
        /// </summary>
        public AngularVelocity HeadingRateNoise
        {
            get { return headingRateNoise; }
            set
            {
                headingRateNoise = value;
                RaisePropertyChanged("HeadingRateNoise");
            }
        }

        /// <summary>
        /// This is the local speed that Save writes back and CanSave compares. A notification is
        /// raised only when the value actually changes.
        /// </summary>
        Speed speed;
        /// <summary>
        /// the speed of the Ship, in meters per second
        /// </summary>
        public Speed Speed
        {
            get
            {
                return (this.speed);
            }

            set
            {
                if (value != this.speed)
                {
                    this.speed = value;
                    RaisePropertyChanged("Speed");
                }
            }
        }

        /// <summary>
        /// the speed of the Ship, in meters per second
        /// </summary>
        public Speed IncrementDecrementSpeed
        {
            get
            {
                return (this.simStrategy.Speed);
            }

            // Writes the strategy and the local copy together. Afterwards both hold the same
            // value, so a speed step is live at once and CanSave does not count it as a pending
            // edit.
            set
            {
                this.simStrategy.Speed = value;
                this.Speed = value;
            }
        }



        /// <summary>
        /// List of all Routs that are available to Associate with simulation
        /// </summary>
        public ObservableCollection<IGuidanceObject> Routes
        {
            get
            {
                // A new collection is built on every read. It starts with GuidanceRoute.None,
                // followed by the service items that implement IGuidanceRoute, in the order the
                // service returns them.
                return new ObservableCollection<IGuidanceObject>(new GuidanceRoute[] { GuidanceRoute.None }.Concat(IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidanceRoute)));
            }
        }


        /// <summary>
        /// The route is stored as IGuidanceRoute. The getter returns null for a stored route that
        /// is not a GuidanceObject.
        /// </summary>
        IGuidanceRoute selectedRoute;
        /// <summary>
        /// The Route selected for the simulation.
        /// </summary>
        public GuidanceObject SelectedRoute
        {
            get { return selectedRoute as GuidanceObject; }

            set
            {
                // A null value is ignored and the previous selection stays in place, so the stored
                // route is never null once it has been set.
                if (value == null)
                {
                    return;
                }

                // A selected object that is not a route is stored as GuidanceRoute.None.
                selectedRoute = (value as IGuidanceRoute) ?? GuidanceRoute.None;
                RaisePropertyChanged("SelectedRoute");
            }
        }

        /// <summary>
        /// Increases the Simulations speed by an constant amount.
        /// </summary>
        public ICommand SpeedUpCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    // Steps from the strategy's current speed rather than from the local copy. Any
                    // unsaved speed edit is therefore replaced by the stepped value. The step size
                    // comes from Speed.Increment.
                    this.IncrementDecrementSpeed = simStrategy.Speed.Increment();
                });
            }
        }

        /// <summary>
        /// Decreases the Simulations speed by an constant amount.
        /// </summary>
        public ICommand SpeedDownCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    this.IncrementDecrementSpeed = simStrategy.Speed.Decrement();
                });
            }
        }

        /// <summary>
        /// Takes the simulation back to its start point.
        /// </summary>
        public ICommand ResetToStartCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    // Delegates to the strategy. The local fields, including CurrentStation, are
                    // not refreshed here.
                    this.simStrategy.ResetToStart();
                });
            }
        }

        Length startStation;
        /// <summary>
        /// The start station of the simulation.
        /// </summary>
        public Length StartStation
        {
            get { return startStation; }
            set
            {
                // Like the other unguarded setters, this notifies on every assignment, even when
                // the value is the same.
                startStation = value;
                RaisePropertyChanged("StartStation");
            }
        }

        Length currentStation;
        /// <summary>
        /// The current station of the simulation.
        /// </summary>
        public Length CurrentStation
        {
            get { return currentStation; }
            set
            {
                
                currentStation = value;
                RaisePropertyChanged("CurrentStation");
            }
        }

        Length offlineDistance;
        /// <summary>
        /// How far the simulation can vary from the Route offline.
        /// </summary>
        public Length OfflineDistance
        {
            get
            {
                return (this.offlineDistance);
            }

            set
            {
                // The guard suppresses notifications for equal values. The same pattern is used by
                // PeakOfflineDistance, Layback and LaybackHeadingOffset.
                if (value != this.offlineDistance)
                {
                    this.offlineDistance = value;
                    RaisePropertyChanged("OfflineDistance");
                }
            }
        }


        Length peakOfflineDistance;
        /// <summary>
        /// The maximum distance a simulation can deviate from the Route offline.
        /// </summary>
        public Length PeakOfflineDistance
        {
            get
            {
                return (this.peakOfflineDistance);
            }

            set
            {
                if (value != this.peakOfflineDistance)
                {
                    this.peakOfflineDistance = value;
                    RaisePropertyChanged("PeakOfflineDistance");
                }
            }
        }

        Length layback;
        /// <summary>
        /// How far a simulation can layback/deviate from a route.
        /// </summary>
        public Length Layback
        {
            get
            {
                return (this.layback);
            }

            set
            {
                if (value != this.layback)
                {
                    this.layback = value;
                    RaisePropertyChanged("Layback");
                }
            }
        }

        Angle laybackHeadingOffset;
        /// <summary>
        /// How far a simulation can layback/deviate from a route.
        /// </summary>
        public Angle LaybackHeadingOffset
        {
            get
            {
                return (this.laybackHeadingOffset);
            }

            set
            {
                if (value != this.laybackHeadingOffset)
                {
                    this.laybackHeadingOffset = value;
                    RaisePropertyChanged("LaybackHeadingOffset");
                }
            }
        }

        Length positionNoise;
        /// <summary>
        /// Magnitude of simulated position noise.
        /// </summary>
        public Length PositionNoise
        {
            get
            {
                return (this.positionNoise);
            }

            set
            {
                positionNoise = value;
                RaisePropertyChanged("PositionNoise");
            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Save internal changes to underlying global strategy
        /// </summary>
        // copies the local properties to the underlying Strategy class
        public override void Save()
        {
            // Copies each edited local field into the strategy. CurrentStation and the speed
            // already written by the step commands are not part of this list.
            this.simStrategy.Name                  = this.name;
            this.simStrategy.Speed                 = this.speed;

            this.simStrategy.OfflineDistance       = this.offlineDistance;
            this.simStrategy.PeakOfflineDistance   = this.peakOfflineDistance;
            this.simStrategy.Layback               = this.layback;
            // Reads through the property, which returns the same backing field.
            this.simStrategy.LaybackHeadingOffset  = this.LaybackHeadingOffset;
            this.simStrategy.StartStation          = this.startStation;
            // Writes the stored IGuidanceRoute, which is GuidanceRoute.None when no real route is
            // selected.
            this.simStrategy.Route                 = this.selectedRoute;

            this.simStrategy.PositionNoise         = this.positionNoise;
            this.simStrategy.HeadingRateNoise      = this.headingRateNoise;
            this.simStrategy.SpeedNoise             = this.speedNoise;
        }

        /// <summary>
        /// Return true if our new simulation configuration differs from that of the
        /// associated simstrategy instance.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                // Returns true when any of eleven fields differs from the strategy. The route is
                // compared by reference because both sides are interfaces. Unlike the trajectory
                // view model, this check does not depend on IsExpanded.
                return
                      this.name              != this.simStrategy.Name ||
                      this.speed             != this.simStrategy.Speed ||
                      this.selectedRoute     != this.simStrategy.Route ||
                      this.simStrategy.Layback              != this.layback ||
                      this.simStrategy.LaybackHeadingOffset != this.LaybackHeadingOffset ||
                      this.simStrategy.OfflineDistance      != this.offlineDistance ||
                      this.simStrategy.PeakOfflineDistance  != this.PeakOfflineDistance ||
                      this.simStrategy.StartStation         != this.startStation ||
                      this.simStrategy.SpeedNoise           != this.speedNoise ||
                      this.simStrategy.PositionNoise        != this.PositionNoise ||
                      this.simStrategy.HeadingRateNoise     != this.HeadingRateNoise;
            }
        }

        /// <summary>
        /// Revert unsaved changes.
        /// </summary>
        public override void Revert()
        {
            // Reassigning the same strategy reruns the setter, which has no equality check, so
            // every local field is reloaded from the strategy.
            this.SimStrategy = this.simStrategy;
        }

        #endregion Methods

        #region Observing Updates
        /// <summary>
        /// Raise the updates
        /// </summary>
        private void Update()
        {
            // Raises only Speed. Nothing in this class calls Update.
            this.RaisePropertyChanged("Speed");
        }
        #endregion Observing Updates

    }
}
