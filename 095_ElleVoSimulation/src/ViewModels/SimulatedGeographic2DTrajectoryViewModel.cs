/*
 * Edits a trajectory simulation's settings, mostly by writing straight into the strategy. Most
 * properties read and write the strategy directly. Their private backing fields are not read by
 * the getters and instead hold a snapshot taken when the strategy is assigned and again on each
 * Save. Name and Center work differently: they are held locally and pushed to the strategy only on
 * Save. CanSave compares the local values and the snapshot with the live strategy, and Revert
 * writes the snapshot back through the properties before reloading. A PropertyObserver on the
 * strategy's Updated property calls Update, which refreshes the displayed speed, heading and
 * bearing while the view is collapsed.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Simulation.Models;
using System;
using System.Windows.Input;

namespace ElleVo.Simulation.ViewModels
{
    class SimulatedGeographic2DTrajectoryViewModel : BaseSimulationViewModel
    {
        #region Constructor
        static Speed SpeedInc = Speed.FromMetersPerSecond(0.1);
        static Angle HeadingInc = Angle.FromDegrees(1);

        /// <summary>
        /// Order matters here. SimStrategy is assigned first so the snapshot fields are filled
        /// before the observer starts reacting to Updated.
        /// </summary>
        public SimulatedGeographic2DTrajectoryViewModel(SimulatedGeographic2DTrajectory simStrategy, SimulationsViewModel parent) : base(parent)
        {        
            this.SimStrategy = simStrategy;
            // Each change to the strategy's Updated property calls Update, which raises
            // notifications only while the view is collapsed.
            this.geographic2DRouteObserver = new PropertyObserver<SimulatedGeographic2DTrajectory>(simStrategy)
                .RegisterHandler(n => n.Updated, n => this.Update());
            TypeName = SimStrategy.TypeName;
        }
        #endregion Constructor

        #region Properties
        // saves all needed references, and sets up listeners
        public override ISimulationStrategy BaseSimStrategy { get { return this.SimStrategy; } }

        PropertyObserver<SimulatedGeographic2DTrajectory> geographic2DRouteObserver;

        SimulatedGeographic2DTrajectory simStrategy;
        /// <summary>
        /// The underlying simulation strategy.
        /// </summary>
        public SimulatedGeographic2DTrajectory SimStrategy
        {
            get { return this.simStrategy; }
            // Only Name and Center go through their properties and raise notifications. Every
            // other line writes a private field directly. This records the revert snapshot without
            // writing back into the strategy.
            protected set
            {
                this.simStrategy = value;
                this.Name = this.simStrategy.Name;
                // A new Geographic2D is built from the strategy's center, so the view model holds
                // its own instance and edits to it stay local until Save.
                this.Center = new Geographic2D(this.simStrategy.Center);
                this.speed = this.simStrategy.Speed;
                this.heading = this.simStrategy.Heading;
                this.bearing = this.simStrategy.Bearing;
                this.sigma = this.simStrategy.Sigma;
                this.velocityMisalignment = this.simStrategy.VelocityMisalignment;
                this.velocityScale = this.simStrategy.VelocityScale;
                this.mountingAngle = this.simStrategy.MountingAngle;
                this.headingCorrection = this.simStrategy.HeadingCorrection;
                this.scaleCorrection = this.simStrategy.ScaleCorrection;
                this.positionOutlierMagnitude = this.simStrategy.PositionOutlierMagnitude;
                this.velocityOutlierMagnitude = this.simStrategy.VelocityOutlierMagnitude;
                this.sigmaVelocity = this.simStrategy.SigmaVelocity;
                this.velocityInterval = this.simStrategy.VelocityInterval;
                this.headingInterval = this.simStrategy.HeadingInterval;
                this.positionInterval = this.simStrategy.PositionInterval;
            }

        }

        /// <summary>
        /// This is the only coordinate held locally. Its getter and setter never touch the
        /// strategy, so a changed Center reaches the strategy only through Save.
        /// </summary>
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

        /// <summary>
        /// This field is a snapshot only, because the property reads and writes the strategy
        /// directly. Heading, Bearing and each property below follow the same pattern, so their
        /// edits take effect immediately.
        /// </summary>
        Speed speed;
        /// <summary>
        /// Speed of the simulation
        /// </summary>
        public Speed Speed
        {
            get
            {
                return (this.simStrategy.Speed);
            }

            // Writes the strategy at once and always raises a notification. The snapshot field is
            // left unchanged, so CanSave now reports a pending change.
            set
            {
                this.simStrategy.Speed = value;
                OnPropertyChanged("Speed");
            }
        }

        Angle heading;
        /// <summary>
        /// The simulations heading.
        /// </summary>
        public Angle Heading
        {
            get
            {
                return (this.simStrategy.Heading);
            }

            set
            {
                this.simStrategy.Heading = value;
                OnPropertyChanged("Heading");
            }
        }

        Angle bearing;
        /// <summary>
        /// The simulations bearing.
        /// </summary>
        public Angle Bearing
        {
            get
            {
                return (this.simStrategy.Bearing);
            }

            set
            {
                this.simStrategy.Bearing = value;
                OnPropertyChanged("Bearing");
            }
        }
  



        Angle velocityMisalignment;
        /// <summary>
        /// Magnitude of simulated velocity misalignment.
        /// </summary>
        public Angle VelocityMisalignment
        {
            get { return this.simStrategy.VelocityMisalignment; }
            set
            {
                this.simStrategy.VelocityMisalignment = value;
                RaisePropertyChanged("VelocityMisalignment");
            }
        }

        /// <summary>
        /// Holds the snapshot of the strategy's velocity scale as a plain double. CanSave compares
        /// it with != against the live value.
        /// </summary>
        double velocityScale;
        /// <summary>
        /// Magnitude of simulated velocity scale error.
        /// </summary>
        public double VelocityScale
        {
            get { return this.simStrategy.VelocityScale; }
            set
            {
                this.simStrategy.VelocityScale = value;
                RaisePropertyChanged("VelocityScale");
            }
        }

        Angle mountingAngle;
        /// <summary>
        /// Magnitude of simulated Mounting angle.
        /// </summary>
        public Angle MountingAngle
        {
            get { return this.simStrategy.MountingAngle; }
            set
            {
                this.simStrategy.MountingAngle = value;
                RaisePropertyChanged("MountingAngle");
            }
        }


        Angle headingCorrection;
        /// <summary>
        /// Magnitude of simulated heading correction.
        /// </summary>
        public Angle HeadingCorrection
        {
            get { return this.simStrategy.HeadingCorrection; }
            set
            {
                this.simStrategy.HeadingCorrection = value;
                RaisePropertyChanged("HeadingCorrection");
            }
        }

        double scaleCorrection;
        /// <summary>
        /// Magnitude of simulated scale correction.
        /// </summary>
        public double ScaleCorrection
        {
            get { return this.simStrategy.ScaleCorrection; }
            set
            {
                this.simStrategy.ScaleCorrection = value;
                RaisePropertyChanged("ScaleCorrection");
            }
        }


        Length sigma;
        /// <summary>
        /// Magnitude of simulated position noise.
        /// </summary>
        public Length Sigma
        {
            get { return this.simStrategy.Sigma; }
            set
            {
                this.simStrategy.Sigma = value;
                RaisePropertyChanged("Sigma");
            }
        }

        Speed sigmaVelocity;
        /// <summary>
        /// Magnitude of simulated velocity noise.
        /// </summary>
        public Speed SigmaVelocity
        {
            get { return this.simStrategy.SigmaVelocity; }
            set
            {
                this.simStrategy.SigmaVelocity = value;
                RaisePropertyChanged("SigmaVelocity");
            }
        }

        Length positionOutlierMagnitude;
        /// <summary>
        /// Magnitude of simulated position outlier.
        /// </summary>
        public Length PositionOutlierMagnitude
        {
            get { return this.simStrategy.PositionOutlierMagnitude; }
            set
            {
                this.simStrategy.PositionOutlierMagnitude = value;
                RaisePropertyChanged("PositionOutlierMagnitude");
            }
        }

        Speed velocityOutlierMagnitude;
        /// <summary>
        /// Magnitude of simulated velocity outlier.
        /// </summary>
        public Speed VelocityOutlierMagnitude
        {
            get { return this.simStrategy.VelocityOutlierMagnitude; }
            set
            {
                this.simStrategy.VelocityOutlierMagnitude = value;
                RaisePropertyChanged("VelocityOutlierMagnitude");
            }
        }
        #endregion Properties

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
                    // The chained assignment sets the snapshot field first and then writes the
                    // same value to the strategy through the property. Both then match, so a step
                    // counts as already saved and Revert will not undo it. For example, snapshot 5
                    // and strategy 5.3 both become the incremented 5.3 value.
                    this.Speed = this.speed = this.simStrategy.Speed.Increment();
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
                    this.Speed = this.speed = this.simStrategy.Speed.Decrement();
                });
            }
        }

        /// <summary>
        /// Increases the heading of the Simulation by a constant amount.
        /// </summary>
        public ICommand IncreaseHeadingCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    // Uses the same chained assignment as the speed commands, so each heading step
                    // updates the strategy and the snapshot together.
                    this.Heading = this.heading = this.simStrategy.Heading.Increment();
                });
            }
        }

        /// <summary>
        /// Decreases the heading of the Simulation by a constant amount.
        /// </summary>
        public ICommand DecreaseHeadingCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    this.Heading = this.heading = this.simStrategy.Heading.Decrement();
                });
            }
        }

        /// <summary>
        /// Increases the bearing of the Simulation by a constant amount.
        /// </summary>
        public ICommand IncreaseBearingCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    // Uses the same chained pattern for bearing. The step size comes from
                    // Angle.Increment.
                    this.Bearing = this.bearing = this.simStrategy.Bearing.Increment();
                });
            }
        }

        /// <summary>
        /// Decreases the bearing of the Simulation by a constant amount.
        /// </summary>
        public ICommand DecreaseBearingCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    this.Bearing = this.bearing = this.simStrategy.Bearing.Decrement();
                });
            }
        }

        /// <summary>
        /// The command is created on the first read and then reused, so every binding gets the same
        /// instance.
        /// </summary>
        RelayCommand launchPositionOutlierCommand;
        /// <summary>
        /// Launch an oulier.
        /// </summary>
        public ICommand LaunchPositionOutlierCommand
        {
            get
            {
                if (launchPositionOutlierCommand == null)
                {
                    launchPositionOutlierCommand = new RelayCommand(
                        (param) => { this.LaunchPositionOutlier(); },
                        (param) => { return this.CanLaunchPositionOutlier(); });
                }
                return launchPositionOutlierCommand;
            }
        }
        void LaunchPositionOutlier()
        {
            // Delegates entirely to the strategy. No view-model state changes.
            this.simStrategy.LaunchPositionOutlier();
        }
        /// <summary>
        /// Returns true unconditionally, so the command is always enabled.
        /// </summary>
        public bool CanLaunchPositionOutlier() { return true;  }

        RelayCommand launchVelocityOutlierCommand;
        /// <summary>
        /// Launch an outlier.
        /// </summary>
        public ICommand LaunchVelocityOutlierCommand
        {
            get
            {
                if (launchVelocityOutlierCommand == null)
                {
                    launchVelocityOutlierCommand = new RelayCommand(
                        (param) => { this.LaunchVelocityOutlier(); },
                        (param) => { return this.CanLaunchVelocityOutlier(); });
                }
                return launchVelocityOutlierCommand;
            }
        }
        /// <summary>
        /// Like the position outlier, this delegates to the strategy and leaves view-model state
        /// unchanged.
        /// </summary>
        void LaunchVelocityOutlier()
        {
            this.simStrategy.LaunchVelocityOutlier();
        }
        public bool CanLaunchVelocityOutlier() { return true; }

        #endregion Commands

        #region Declared Rates
        /// <summary>
        /// This field is a snapshot. The interval properties write the strategy immediately, like
        /// the properties above.
        /// </summary>
        TimeSpan positionInterval;
        /// <summary>
        /// The interval time in seconds of the simulated position.
        /// </summary>
        public TimeSpan PositionInterval
        {
            get { return this.simStrategy.PositionInterval; }
            set
            {
                this.simStrategy.PositionInterval = value;
                RaisePropertyChanged("PositionInterval");
            }
        }

        TimeSpan headingInterval;
        /// <summary>
        /// The interval time in seconds of the simulated heading.
        /// </summary>
        public TimeSpan HeadingInterval
        {
            get { return this.simStrategy.HeadingInterval; }
            set
            {
                this.simStrategy.HeadingInterval = value;
                RaisePropertyChanged("HeadingInterval");
            }
        }

        TimeSpan velocityInterval;
        /// <summary>
        /// The interval time in seconds of the simulated velocity
        /// </summary>
        public TimeSpan VelocityInterval
        {
            get { return this.simStrategy.VelocityInterval; }
            set
            {
                this.simStrategy.VelocityInterval = value;
                RaisePropertyChanged("VelocityInterval");
            }
        }

        #endregion Declared Rates

        #region Methods
        /// <summary>
        /// Save internal changes to underlying global simulation.
        /// </summary>
        public override void Save()
        {
            // Name and Center are the only values pushed into the strategy. Every other setting
            // was already written live, so the remaining lines copy the strategy's current values
            // into the snapshot. This makes them the new point that Revert returns to.
            this.simStrategy.Name = this.name;
            // Passes a new instance so the strategy and the view model do not share one
            // Geographic2D.
            this.simStrategy.Center = new Geographic2D(this.center);
            this.speed = this.simStrategy.Speed;
            this.heading = this.simStrategy.Heading;
            this.bearing = this.simStrategy.Bearing;
            this.sigma = this.simStrategy.Sigma;
            this.velocityScale = this.simStrategy.VelocityScale;
            this.velocityMisalignment = this.simStrategy.VelocityMisalignment;
            this.mountingAngle = this.simStrategy.MountingAngle;
            this.headingCorrection = this.simStrategy.HeadingCorrection;
            this.scaleCorrection = this.simStrategy.ScaleCorrection;
            this.positionOutlierMagnitude = this.simStrategy.PositionOutlierMagnitude;
            this.velocityOutlierMagnitude = this.simStrategy.VelocityOutlierMagnitude;
            this.sigmaVelocity = this.simStrategy.SigmaVelocity;
            this.velocityInterval = this.simStrategy.VelocityInterval;
            this.headingInterval = this.simStrategy.HeadingInterval;
            this.positionInterval = this.simStrategy.PositionInterval;
        }

        /// <summary>
        /// Return true if our new simulation configuration differs from that of the
        /// associated simstrategy instance.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                // While the view is collapsed this always returns false, whatever the differences.
                if (!this.IsExpanded) { return false; }

                // Compares the local name and center and every snapshot field with the live
                // strategy. After any live edit through a property, the snapshot and strategy
                // differ until Save or Revert brings them back into line.
                return
                    (this.name != this.simStrategy.Name) ||  
                    (this.center != this.simStrategy.Center) ||
                    (this.speed != this.simStrategy.Speed) ||
                    (this.heading != this.simStrategy.Heading) ||
                    (this.bearing != this.simStrategy.Bearing) ||
                    (this.sigma != this.simStrategy.Sigma) ||
                    (this.velocityMisalignment != this.simStrategy.VelocityMisalignment) ||
                    (this.velocityScale != this.simStrategy.VelocityScale) ||
                    (this.mountingAngle != this.simStrategy.MountingAngle) ||
                    (this.headingCorrection != this.simStrategy.HeadingCorrection) ||
                    (this.scaleCorrection != this.simStrategy.ScaleCorrection) ||
                    (this.positionOutlierMagnitude != this.simStrategy.PositionOutlierMagnitude) ||
                    (this.velocityOutlierMagnitude != this.simStrategy.VelocityOutlierMagnitude) ||
                    (this.sigmaVelocity != this.simStrategy.SigmaVelocity) ||
                    (this.velocityInterval != this.simStrategy.VelocityInterval) ||
                    (this.headingInterval != this.simStrategy.HeadingInterval) ||
                    (this.positionInterval != this.simStrategy.PositionInterval);
            }
        }

        /// <summary>
        /// Revert unsaved changes.
        /// </summary>
        public override void Revert()
        {
            // Each assignment pushes a snapshot value back into the strategy and raises a
            // notification. For example, Sigma snapshot 2 m with a live edit to 3 m writes 2 m
            // back.
            this.Speed = this.speed;
            this.Heading = this.heading;
            this.Bearing = this.bearing;
            this.Sigma = this.sigma;
            this.VelocityMisalignment = this.velocityMisalignment;
            this.VelocityScale = this.velocityScale;
            this.MountingAngle = this.mountingAngle;
            this.HeadingCorrection = this.headingCorrection;
            this.ScaleCorrection = this.scaleCorrection;
            this.PositionOutlierMagnitude = this.positionOutlierMagnitude;
            this.VelocityOutlierMagnitude = this.velocityOutlierMagnitude;
            this.SigmaVelocity = this.sigmaVelocity;
            this.VelocityInterval = this.velocityInterval;
            this.HeadingInterval = this.headingInterval;
            this.PositionInterval = this.positionInterval;
            // This must come last. Reloading earlier would copy the edited strategy values over
            // the snapshot before they were restored. It also reloads Name and Center from the
            // strategy and re-reads a snapshot that now matches, so CanSave becomes false.
            this.SimStrategy = this.simStrategy;
        }

        #endregion Methods
        #region Observing Updates
        /// <summary>
        /// Raise the updates if this SimView is not expanded.
        /// We do not want to interrupt any user input if it is
        /// expanded for editing.
        /// </summary>
        public void Update()
        {
            // While the view is expanded the notifications are skipped, so values being edited are
            // not refreshed. When it is collapsed, bindings re-read Speed, Heading and Bearing
            // from the strategy.
            if (!this.IsExpanded)
            {
                this.OnPropertyChanged("Speed");
                this.OnPropertyChanged("Heading");
                this.OnPropertyChanged("Bearing");
            }
        }

        #endregion Observing Updates

    }
}
