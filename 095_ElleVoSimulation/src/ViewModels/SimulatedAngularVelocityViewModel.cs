/*
 * Wraps a SimulatedAngularVelocity model for editing: the model setter copies its name, angular
 * velocity, peak, standard deviation and period into local fields, which the bound view edits
 * without touching the model. Save writes them back, CanSave compares each one with the model, and
 * Revert reloads them by running the setter again. A property observer forwards the model's
 * CurrentValue changes as a CurrentValue notification until disposal unregisters it.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;
using ElleVo.Simulation.Models;

namespace ElleVo.Simulation.ViewModels
{
	class SimulatedAngularVelocityViewModel : BaseSimulationViewModel
	{
		SimulatedAngularVelocity simStrategy;

		public SimulatedAngularVelocityViewModel(SimulatedAngularVelocity simulatedAngularVelocity, SimulationsViewModel parent)
			: base(parent)
		{
			SimulatedAngularVelocity = simulatedAngularVelocity;
			// simStrategy was set by the line above, so the observer watches the model passed in,
			// and each CurrentValue change runs Update.
			angularVelocityObserver = (new PropertyObserver<SimulatedAngularVelocity>(simStrategy))
						.RegisterHandler(n => n.CurrentValue, n => Update());

			TypeName = this.SimulatedAngularVelocity.TypeName;
		}

		protected override void OnDispose()
		{
			angularVelocityObserver.UnregisterHandler(n => n.CurrentValue);
		}

		PropertyObserver<SimulatedAngularVelocity> angularVelocityObserver;
        public override Models.ISimulationStrategy BaseSimStrategy 
		{
            get
            {
				return this.SimulatedAngularVelocity;
            }
        }

		public SimulatedAngularVelocity SimulatedAngularVelocity
		{
			get { return this.simStrategy; }
			protected set
			{
				this.simStrategy = value;
				this.Name = this.simStrategy.Name;
				// Assigning through the properties raises a notification for each field that
				// differs, which is how Revert refreshes the view.
				this.Angle = this.simStrategy.AngularVelocity;
				this.Peak = this.simStrategy.Peak;
				this.StdDev = this.simStrategy.StdDev;
				this.Period = this.simStrategy.Period;
			}
		}

		AngularVelocity angle;

		public AngularVelocity Angle
		{
			get { return this.angle; }
			set
			{
				if (value != this.angle)
				{
					this.angle = value;
					RaisePropertyChanged("Angle");
				}
			}
		}

		AngularVelocity peak;

		public AngularVelocity Peak
		{
			get { return this.peak; }
			set
			{
				if (value != this.peak)
				{
					this.peak = value;
					RaisePropertyChanged("Peak");
				}
			}
		}

		System.TimeSpan period;

		public System.TimeSpan Period
		{
			get { return this.period; }
			set 
			{
				if (value != this.period)
				{
					this.period = value;
					RaisePropertyChanged("Period");
				}
			}
		}

		AngularVelocity stdDev;

		public AngularVelocity StdDev
		{
			get { return this.stdDev; }
			set
			{
				// Unlike the other setters, this one raises StdDev even when the value is
				// unchanged.
				this.stdDev = value;
				RaisePropertyChanged("StdDev");
			}
		}

		/// <summary>
		/// Read straight from the model rather than cached, so Update only needs to announce the
		/// change.
		/// </summary>
		public AngularVelocity CurrentValue { get { return this.simStrategy.CurrentValue; } }

		public void Update()
		{
			OnPropertyChanged("CurrentValue");
		}

		public override void Save()
		{
			this.simStrategy.Name = Name;
			this.simStrategy.AngularVelocity = angle;
			this.simStrategy.Peak = peak;
			this.simStrategy.Period = period;
			this.simStrategy.StdDev = stdDev;
		}

		/// <summary>
		/// True as soon as any edited field differs from the model; for example, an edited Peak
		/// alone makes it true.
		/// </summary>
		public override bool CanSave { get { return (name != this.simStrategy.Name ||
														angle != this.simStrategy.AngularVelocity ||
														peak != this.simStrategy.Peak ||
														period != this.simStrategy.Period ||
														stdDev != this.simStrategy.StdDev); } }

		public override void Revert()
		{
			// Re-assigns the same model so the setter overwrites every edited field with the
			// model's current values.
			this.SimulatedAngularVelocity = this.simStrategy;
		}
	}
}
