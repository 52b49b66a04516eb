namespace ElleVo.Calculations.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Caliburn.Micro;
	using Common;
	using Common.Commands;
	using Common.Helpers;
	using Common.ViewModel;
	using Models;
	using NavViewCore.Observations;
	using System.Windows.Input;

	/// <summary>
	/// The edit view model.
	/// </summary>
	public class EditUsblCalculationsViewModel : ViewModelBase
	{
		private readonly ObservationProvider<UsblObservation> usblObservationProvider;

		private readonly InterpolatedRigidBodyCalc parentCalc;

		private readonly IList<UsblCalculation> usblCalculations;

		/// <summary>
		/// Initializes a new instance of the <see cref="EditUsblCalculationsViewModel"/> class.
		/// </summary>
		/// <param name="usblCalculations">The usbl calculations.</param>
		/// <param name="usblObservationProvider">The usbl observation provider.</param>
		/// <param name="parentCalc">The parent calc.</param>
		public EditUsblCalculationsViewModel(
			IList<UsblCalculation> usblCalculations,
			ObservationProvider<UsblObservation> usblObservationProvider,
			InterpolatedRigidBodyCalc parentCalc)
		{
			this.usblObservationProvider = usblObservationProvider;
			this.parentCalc = parentCalc;
			this.usblCalculations = usblCalculations;
			this.UsblCalculationVMs = new ObservableCollection<EditUsblCalculationViewModel>();
			foreach (var item in usblCalculations)
			{
				this.UsblCalculationVMs.Add(new EditUsblCalculationViewModel(item));
			}

			// Lets the view read the available sources once the starting calculations have view
			// models.
			this.RaisePropertyChanged(nameof(this.AvailableSources));
		}

		/// <inheritdoc />
		public bool IsEnabled => Security.IsSupervisor;

		private EditUsblCalculationViewModel selectedItem;

		/// <summary>
		/// Gets or sets the selected item.
		/// </summary>
		public EditUsblCalculationViewModel SelectedItem
		{
			get
			{
				return this.selectedItem;
			}

			set
			{
				if (this.selectedItem != value)
				{
					this.selectedItem = value;
					this.RaisePropertyChanged(nameof(this.SelectedItem));
				}
			}
		}

		private bool InUse(DataSource dataSource)
		{
			// Reference comparison through object, so a data source counts as in use only when the
			// very same instance is already observed.
			return this.UsblCalculationVMs.Any(i => i.ObserverDataSource == dataSource);
		}

		/// <summary>
		/// Gets the usbl calc vms.
		/// </summary>
		public ObservableCollection<EditUsblCalculationViewModel> UsblCalculationVMs { get; protected set; }

		/// <summary>
		/// Gets the available sources.
		/// </summary>
		public BindableCollection<ObservationSource> AvailableSources
		{
			get
			{
				// A new collection on every read, so the binding only refreshes when a change
				// notification for this property is raised.
				return new BindableCollection<ObservationSource>(this.GetAvailableObservationSourceList());
			}
		}

		/// <summary>
		/// Saves the object.
		/// </summary>
		public void Save()
		{
			// Save any inner unsaved changes;
			foreach (var item in this.UsblCalculationVMs)
			{
				if (item.CanSave)
				{
					item.Save();
				}
			}

			var newCalcs = new List<UsblCalculation>();
			foreach (var usblCalcVM in this.UsblCalculationVMs)
			{
				newCalcs.Add(usblCalcVM.UsblCalculation);
			}

			// Remove
			var removedObs = this.usblCalculations.Except(newCalcs).ToArray();

			if (removedObs.Any())
			{
				foreach (var item in removedObs)
				{
					// The saved list is changed first, then the removed calculation is unloaded
					// and told it has unloaded, in that order.
					this.usblCalculations.Remove(item);

					item.Unload();
					item.OnUnloaded();
				}
			}

			// Add
			var addedObs = newCalcs.Except(this.usblCalculations).ToArray();
			if (addedObs.Any())
			{
				foreach (var item in addedObs)
				{
					this.usblCalculations.Add(item);
					// Only newly added calculations are loaded here; calculations kept from before
					// are left running as they are.
					item.Load();
					item.OnLoaded();
				}
			}

			this.RaisePropertyChanged(nameof(this.AvailableSources));
		}

		/// <summary>
		/// Gets a value indicating whether this instance can save.
		/// </summary>
		public bool CanSave
		{
			get
			{
				// A differing count means a calculation was added or removed, which counts as
				// unsaved even if no inner item has edits.
				if (this.UsblCalculationVMs.Count != this.usblCalculations.Count())
				{
					return true;
				}

				foreach (var item in this.UsblCalculationVMs)
				{
					if (item.CanSave)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Reverts the object.
		/// </summary>
		public void Revert()
		{
			// Revert any inner unsaved changes;
			foreach (var item in this.UsblCalculationVMs)
			{
				// Only items with unsaved edits are reverted, so each inner view model's state is
				// restored before its calculation is compared with the saved list.
				if (item.CanSave)
				{
					item.Revert();
				}
			}

			var newCalcs = new List<UsblCalculation>();
			foreach (var item in this.UsblCalculationVMs)
			{
				newCalcs.Add(item.UsblCalculation);
			}

			// Restore removed calc VMs
			var removedCalcs = this.usblCalculations.Except(newCalcs).ToArray();

			if (removedCalcs.Any())
			{
				// A calculation that is still in the saved list but has no view model was removed
				// in this session, so it gets a fresh view model appended at the end, not at its
				// old position.
				foreach (var item in removedCalcs)
				{
					this.UsblCalculationVMs.Add(new EditUsblCalculationViewModel(item));
				}
			}

			// Remove added calc VMs
			var addedCalcs = newCalcs.Except(this.usblCalculations).ToArray();
			if (addedCalcs.Any())
			{
				foreach (var calc in addedCalcs)
				{
					var removeCalc = this.UsblCalculationVMs.FirstOrDefault(s => s.UsblCalculation == calc);
					if (removeCalc != null)
					{
						this.UsblCalculationVMs.Remove(removeCalc);
					}
				}
			}

			this.RaisePropertyChanged(nameof(this.AvailableSources));
		}

		/// <summary>
		/// Gets the available observation source list.
		/// </summary>
		/// <returns>
		/// The available observation sourcelist.
		/// </returns>
		protected List<ObservationSource> GetAvailableObservationSourceList()
		{
			Func<DataSource, bool> filter = ds =>
			{
				var usblDs = ds as UsblDataSource;
				// Offers only processed USBL sources that no calculation in this editor uses,
				// including ones added but not yet saved.
				return usblDs != null && !usblDs.IsRaw && !this.InUse(ds);
			};

			// Devices with no matching source are dropped, and so are trees in which nothing can
			// be selected, so the list never shows an entry that cannot be added.
			var items = RealTimeObservationService.Instance.DataSources
				.Where(i => i.All.Any(filter))
				.Select(item => ObservationHelpers.CreateItem(item, filter, ds => ds is UsblDataSource, this.AddUsblCalculationCommand))
				.Where(i => i.AllItemsInHierarchy.Any(j => j.IsSelectable))
				.ToList();

			return items;
		}

		private ICommand addUsblCalculationCommand;

		/// <summary>
		/// Gets the add usbl calculation command.
		/// </summary>
		public ICommand AddUsblCalculationCommand
		{
			get
			{
				return this.addUsblCalculationCommand ??
					(this.addUsblCalculationCommand =
					new RelayCommand(param => this.AddUsblCalculation(param as DataSource<UsblObservation>), param => this.CanAddUsblCalculation(param as DataSource<UsblObservation>)));
			}
		}

		/// <summary>
		/// Adds the usbl calculation.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		protected void AddUsblCalculation(DataSource<UsblObservation> dataSource)
		{
			if (dataSource != null)
			{
				// The parent calculation is passed for both of the first two reference arguments.
				// The calculation only becomes part of the saved list on Save.
				var usblCalc = new UsblCalculation(Guid.NewGuid(), this.parentCalc, this.parentCalc, dataSource);
				this.UsblCalculationVMs.Add(new EditUsblCalculationViewModel(usblCalc));

				// The chosen source is now in use and must drop out of the offered list.
				this.RaisePropertyChanged(nameof(this.AvailableSources));
			}
		}

		/// <summary>
		/// Determines whether this instance [can add usbl calculation].
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <returns><c>true</c> if this instance [can add usbl calculation]; otherwise, <c>false</c>.</returns>
		public bool CanAddUsblCalculation(DataSource<UsblObservation> dataSource)
		{
			return true;
		}

		private ICommand removeUsblCalculationCommand;

		/// <summary>
		/// Gets the remove usbl calculation command.
		/// </summary>
		public ICommand RemoveUsblCalculationCommand
		{
			get
			{
				return this.removeUsblCalculationCommand ??
					(this.removeUsblCalculationCommand =
					new RelayCommand(param => this.RemoveUsblCalculation(), param => this.CanRemoveUsblCalculation));
			}
		}

		/// <summary>
		/// Removes the usbl calculation.
		/// </summary>
		private void RemoveUsblCalculation()
		{
			var vm = this.selectedItem;

			if (vm != null)
			{
				var index = this.UsblCalculationVMs.IndexOf(vm);

				this.UsblCalculationVMs.Remove(vm);
				this.RaisePropertyChanged(nameof(this.AvailableSources));

				// Keeps the selection at the same position after removal; with 3 items and the
				// last removed, index 2 becomes 1. With no items left it stays -1 and the
				// selection is not changed.
				index = MathHelpers.Clamp(index, -1, this.UsblCalculationVMs.Count - 1);

				if (index != -1)
				{
					this.SelectedItem = this.UsblCalculationVMs[index];
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance can remove selected usbl calculation.
		/// </summary>
		protected bool CanRemoveUsblCalculation
		{
			get
			{
				return this.selectedItem != null;
			}
		}

		private ICommand editDeviceSettingsCommand;

		/// <summary>
		/// Gets the edit device settings command.
		/// </summary>
		public ICommand EditDeviceSettingsCommand
		{
			get
			{
				return this.editDeviceSettingsCommand ??
					(this.editDeviceSettingsCommand =
						new RelayCommand(param => this.EditDeviceSettings(), param => this.CanEditDeviceSettings()));
			}
		}

		/// <summary>
		/// Edits the device settings.
		/// </summary>
		private void EditDeviceSettings()
		{
			if (this.SelectedItem.ObserverDataSource != null && this.SelectedItem.ObserverDataSource.Parent != null)
			{
				// Device settings are opened only when the parent's configuration context is a
				// device view model.
				if (this.SelectedItem.ObserverDataSource.Parent.CreateConfigurationContext.Invoke() is IODevice.ViewModels.DeviceViewModel)
				{
					if (this.SelectedItem.ObserverDataSource.Parent.CreateConfigurationContext.Invoke() is IODevice.ViewModels.DeviceViewModel device)
					{
						device.ConfigureDeviceSettings();
					}
				}
			}

			// Reloads the selected item's device settings after the dialog, and also when the
			// source has no device to configure.
			this.SelectedItem.GetDeviceSettings();
		}

		/// <summary>
		/// check can edit device settings.
		/// </summary>
		/// <returns>true/false</returns>
		public bool CanEditDeviceSettings()
		{
			// Requires a selected item whose source has a parent with a configuration context
			// factory, so the command is disabled when there is nothing to open.
			if (this.SelectedItem != null &&
				this.SelectedItem.ObserverDataSource != null &&
				this.SelectedItem.ObserverDataSource.Parent != null &&
				this.SelectedItem.ObserverDataSource.Parent.CreateConfigurationContext != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
