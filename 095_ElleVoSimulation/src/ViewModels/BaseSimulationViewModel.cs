/*
 * Defines the common base for simulation view models: a static factory picks a concrete view model
 * from the runtime type of a simulation strategy model, and the base holds the name, type name,
 * expanded state and a reference to the owning SimulationsViewModel. Expanding an item makes it
 * the parent's SelectedVm, so the parent tracks which entry was opened last. Derived classes
 * supply the wrapped strategy through BaseSimStrategy and may override Save, CanSave and Revert to
 * move edits between the view model and its model.
 */
using System.Windows;

namespace ElleVo.Simulation.ViewModels
{
	public abstract class BaseSimulationViewModel : ElleVo.Common.ViewModel.ViewModelBase
	{
		/// <summary>
		/// Tests the strategy against each model type in turn and wraps it in the matching view
		/// model; the first check that passes decides, so the order matters if one model type
		/// derives from another.
		/// </summary>
		static internal BaseSimulationViewModel Create(Models.ISimulationStrategy simStrategy, SimulationsViewModel parent)
		{
			if (simStrategy is Models.SimulatedGeographic2DCircle)
				return new SimulatedGeographic2DCircleViewModel(simStrategy as Models.SimulatedGeographic2DCircle, parent);
			if (simStrategy is Models.SimulatedGeographic2DEllipse)
				return new SimulatedGeographic2DEllipseViewModel(simStrategy as Models.SimulatedGeographic2DEllipse, parent);
			if (simStrategy is Models.SimulatedGeographic2DTrajectory)
				return new SimulatedGeographic2DTrajectoryViewModel(simStrategy as Models.SimulatedGeographic2DTrajectory, parent);
			if (simStrategy is Models.SimulatedGeographic2DRouteFollow)
				return new SimulatedGeographic2DRouteFollowViewModel(simStrategy as Models.SimulatedGeographic2DRouteFollow, parent);
			if (simStrategy is Models.SimulatedNmeaPipelay)
				return new SimulatedNmeaPipelayViewModel(simStrategy as Models.SimulatedNmeaPipelay, parent);
			if (simStrategy is Models.SimulatedElevation)
				return new SimulatedElevationViewModel(simStrategy as Models.SimulatedElevation, parent);
			if (simStrategy is Models.SimulatedHeadingRotation)
				return new SimulatedHeadingRotationViewModel(simStrategy as Models.SimulatedHeadingRotation, parent);
			if (simStrategy is Models.SimulatedForce)
				return new SimulatedForceViewModel((Models.SimulatedForce)simStrategy, parent);
			if (simStrategy is Models.SimulatedUsbl)
				return new SimulatedUsblViewModel(simStrategy as Models.SimulatedUsbl, parent);
			if (simStrategy is Models.SimulatedSuperimposedMotion)
				return new SimulatedSuperimposedMotionViewModel(simStrategy as Models.SimulatedSuperimposedMotion, parent);
			if (simStrategy is Models.SimulatedVelocityHorizontal)
				return new SimulatedVelocityHorizontalViewModel(simStrategy as Models.SimulatedVelocityHorizontal, parent);
			if (simStrategy is Models.SimulatedImu)
				return new SimulatedImuViewModel(simStrategy as Models.SimulatedImu, parent);
			if (simStrategy is Models.SimulatedAngle)
				return new SimulatedAngleViewModel(simStrategy as Models.SimulatedAngle, parent);
			if (simStrategy is Models.SimulatedDistance)
				return new SimulatedDistanceViewModel(simStrategy as Models.SimulatedDistance, parent);
			if (simStrategy is Models.SimulatedTotalStation)
				return new SimulatedTotalStationViewModel(simStrategy as Models.SimulatedTotalStation, parent);
			if (simStrategy is Models.SimulatedUsblCal)
				return new SimulatedUsblCalViewModel(simStrategy as Models.SimulatedUsblCal, parent);
			if (simStrategy is Models.SimulatedPressure)
				return new SimulatedPressureViewModel(simStrategy as Models.SimulatedPressure, parent);
			if (simStrategy is Models.SimulatedLookupPipelay)
				return new SimulatedLookupPipelayViewModel(simStrategy as Models.SimulatedLookupPipelay, parent);

			// Reached for a null strategy or for a type that none of the checks above matches, so
			// callers get null rather than an exception.
			return null;
		}

		protected BaseSimulationViewModel(SimulationsViewModel parent)
			: base()
		{
			this.Parent = parent;
			// Sets the field rather than the property, so construction raises no change
			// notification and does not make this item the parent's SelectedVm.
			this.isExpanded = true;
		}

		public bool IsEnabled { get; set; }

		protected string name;
		virtual public string Name 
		{
			get { return this.name; } 
			set
			{
				// Equal values are ignored, so bindings are not notified when nothing changed.
				if (value != this.name)
				{
					this.name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public string TypeName { get; protected set; }

		protected bool isExpanded;
		public bool IsExpanded
		{
			get { return this.isExpanded; }
			set
			{
				if (value != this.isExpanded)
				{
					this.isExpanded = value;
					OnPropertyChanged("IsExpanded");
					// IsNotExpanded and HAlignment are computed from isExpanded, so their
					// notifications are raised with it or bound views would show stale values.
					OnPropertyChanged("IsNotExpanded");
					OnPropertyChanged("HAlignment");

					// Only expanding selects the item; collapsing leaves the parent's SelectedVm
					// as it was, and Parent has to be set by this point.
					if (this.isExpanded)
						this.Parent.SelectedVm = this;
				}
			}
		}
		protected SimulationsViewModel Parent { get; set; }

		public bool IsNotExpanded { get { return !this.isExpanded; } }

		/// <summary>
		/// Centred while expanded, left-aligned while collapsed.
		/// </summary>
		public HorizontalAlignment HAlignment { get { return this.IsExpanded ? HorizontalAlignment.Center : HorizontalAlignment.Left; } }

		/// <summary>
		/// The default Save and Revert do nothing and CanSave is false; derived classes override
		/// them to write edits to and reload them from their model.
		/// </summary>
		virtual public void Save() { }

		virtual public bool CanSave { get { return false; } }

		virtual public void Revert() { }

		public abstract Models.ISimulationStrategy BaseSimStrategy { get; }
	}
}
