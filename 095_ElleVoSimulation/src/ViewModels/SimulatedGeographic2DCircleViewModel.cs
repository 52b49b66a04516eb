using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Simulation.Models;
using System.Windows.Input;

namespace ElleVo.Simulation.ViewModels
{
    /// <summary>
    /// View model for a simulation circling a point. Radius and speed write straight to the
    /// strategy. Name and Center are held locally until Save.
    /// </summary>
    class SimulatedGeographic2DCircleViewModel : BaseSimulationViewModel
    {
        #region Constructor
        static Speed SpeedInc = Speed.FromMetersPerSecond(0.1);
        static Length RadiusInc = Length.FromMetres(10.0);

        public SimulatedGeographic2DCircleViewModel(SimulatedGeographic2DCircle simulatedGeographic2DCircle, SimulationsViewModel parent) : base(parent)
        {
            this.SimulatedGeographic2DCircle = simulatedGeographic2DCircle;
            // Refreshes the shown speed and radius when the strategy raises Updated.
            this.geographic2DCircleObserver = new PropertyObserver<SimulatedGeographic2DCircle>(simulatedGeographic2DCircle)
                .RegisterHandler(n => n.Updated, n => this.Update());
            this.TypeName = this.SimulatedGeographic2DCircle.TypeName;
        }

        protected override void OnDispose()
        {
            // Removes the Updated handler, so the strategy no longer calls into this view model
            // once it is disposed.
            this.geographic2DCircleObserver.UnregisterHandler(n => n.Updated);
        }
        #endregion Constructor

        #region Observing Updates

        /// <summary>
        /// This method does nothing if simView is expanded,
        /// to avoid interrupting editing.
        /// </summary>
        public void Update()
        {
            // Skipped while expanded, so live updates do not overwrite a value the operator is
            // editing.
            if (!this.IsExpanded)
            {
                this.OnPropertyChanged("Speed");
                this.OnPropertyChanged("Radius");
            }
        }

        #endregion Observing Updates

        #region Properties picked up from Parent
        public override ISimulationStrategy BaseSimStrategy { get { return this.simulatedGeographic2DCircle; } }

        /// <summary>
        /// Instance variable
        /// </summary>
        SimulatedGeographic2DCircle simulatedGeographic2DCircle;
        /// <summary>
        /// The underlying circle simulation.
        /// </summary>
        public SimulatedGeographic2DCircle SimulatedGeographic2DCircle
        {
            get { return this.simulatedGeographic2DCircle; }
            protected set
            {
                if (value != simulatedGeographic2DCircle)
                {
                    this.simulatedGeographic2DCircle = value;
                    this.Name = this.simulatedGeographic2DCircle.Name;
                    this.Center = this.simulatedGeographic2DCircle.Center;
                    // The radius and speed fields are snapshots that CanSave compares against.
                    // They are not what the view shows.
                    this.radius = this.simulatedGeographic2DCircle.Radius;
                    this.speed = this.simulatedGeographic2DCircle.Speed;
                }
            }
        }

        Geographic2D center;
        /// <summary>
        /// The center of the simulation.
        /// </summary>
        public Geographic2D Center
        {
            get
            {
                return (this.center);
            }

            set
            {
                if (value != this.center)
                {
                    this.center = value;
                    OnPropertyChanged("Center");
                }
            }
        }

        Length radius;
        /// <summary>
        /// Radius of the circle simulation.
        /// </summary>
        public Length Radius
        {
            get
            {
                // Shows the live radius from the strategy, not the snapshot.
                return (this.simulatedGeographic2DCircle.Radius);
            }

            set
            {
                // Takes effect immediately, without waiting for Save.
                this.simulatedGeographic2DCircle.Radius = value;
                OnPropertyChanged("Radius");
            }
        }

        Speed speed;
        /// <summary>
        /// Speed of the simulation
        /// </summary>
        public Speed Speed
        {
            get
            {
                return (this.simulatedGeographic2DCircle.Speed);
            }

            set
            {
                this.simulatedGeographic2DCircle.Speed = value;
                OnPropertyChanged("Speed");
            }
        }

        #endregion Properties picked up from Parent

        #region Commands
        /// <summary>
        /// Increases the Simulations speed by a constant amount.
        /// </summary>
        public ICommand SpeedUpCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    // Writes to the strategy and raises Speed, without touching the snapshot.
                    // CanSave reports a change until Save.
                    this.Speed = this.simulatedGeographic2DCircle.Speed.Increment();
                });
            }
        }

        /// <summary>
        /// Decreases the Simulations speed by a constant amount.
        /// </summary>
        public ICommand SpeedDownCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    this.Speed = this.simulatedGeographic2DCircle.Speed.Decrement();
                });
            }
        }

        /// <summary>
        /// Increases the radius of the Simulation by a constant amount.
        /// </summary>
        public ICommand IncreaseRadiusCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                        // The step size is whatever Length.Increment applies.
                        this.Radius = this.simulatedGeographic2DCircle.Radius.Increment();
                });
            }
        }

        /// <summary>
        /// Decreases the radius of the Simulation by a constant amount.
        /// </summary>
        public ICommand DecreaseRadiusCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {

                    this.Radius = this.simulatedGeographic2DCircle.Radius.Decrement();
                });
            }
        }

        #endregion Commands

        #region save/revert

        /// <summary>
        /// Save internal changes to underlying global strategy
        /// </summary>
        public override void Save()
        {
            // Name and Center are the only values pushed to the strategy. Radius and speed are
            // already there, so only their snapshots are refreshed, which lets CanSave read false.
            this.simulatedGeographic2DCircle.Name = this.name;
            this.simulatedGeographic2DCircle.Center = new Geographic2D(this.center);
            this.radius = this.simulatedGeographic2DCircle.Radius;
            this.speed  = this.simulatedGeographic2DCircle.Speed;
        }

        /// <summary>
        /// Return true if our new simulation configuration differs from that of the
        /// associated simstrategy instance.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                // A collapsed panel never reports unsaved changes.
                if (!this.IsExpanded) { return false; }

                return
                      (this.name != this.simulatedGeographic2DCircle.Name) ||
                      (this.center != this.simulatedGeographic2DCircle.Center) ||
                      (this.radius != this.simulatedGeographic2DCircle.Radius) ||
                      (this.speed != this.simulatedGeographic2DCircle.Speed);
            }
        }

        /// <summary>
        /// Revert unsaved changes.
        /// </summary>
        public override void Revert()
        {
            this.SimulatedGeographic2DCircle = this.simulatedGeographic2DCircle;
            this.Name = this.simulatedGeographic2DCircle.Name;
            this.Center = this.simulatedGeographic2DCircle.Center;
        }
        #endregion save/revert

        PropertyObserver<SimulatedGeographic2DCircle> geographic2DCircleObserver;
    }
}
