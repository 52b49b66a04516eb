/*
 * A dialog screen for adding, removing and configuring the calculations in a calculation service.
 * Picking a calculation swaps in that calculation's own configuration screen: the previous screen
 * is deactivated and the new one activated. Add and remove change the service, refresh the list,
 * save the service configuration and move the selection, and both are enabled only for
 * administrators. Change detection, saving and reverting are all passed to the configuration
 * screen currently shown.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace ElleVo.Calculations.ViewModels
{
	public class EditCalculationsViewModel : SaveableScreen
	{
		private string selectedCalculationType;
		private ICalculationService calculationService;
		private ICalculation selectedCalculation;
		private SaveableScreen selectedCalculationVM;

		public EditCalculationsViewModel(ICalculationService calculationService, DialogButtons buttons)
			: base(buttons)
		{
			this.DisplayName = "Configure Calculations";

			CalculationService = calculationService;

			// Defaults to the first registered type name; First throws if the factory lists no
			// names.
			SelectedCalculationType = CalculationTypes.First();
		}

		public IEnumerable<string> CalculationTypes
		{
			get
			{
				return CalculationFactory.CalculationTypeNames;
			}
		}

		public string SelectedCalculationType
		{
			get { return selectedCalculationType; }
			set
			{
				selectedCalculationType = value;
				NotifyOfPropertyChange(() => this.SelectedCalculationType);
			}
		}


		public ICalculationService CalculationService
		{
			get
			{
				return calculationService;
			}

			protected set
			{
				if (calculationService == null || !(value == calculationService))
				{
					calculationService = value;
				}
			}
		}

		public ObservableCollection<ICalculation> Calculations
		{
			get
			{
				// A new collection is built on every read, so each Calculations change
				// notification hands bindings a fresh copy. When nothing is selected, this getter
				// also selects the first calculation, which creates its configuration screen as a
				// side effect.
				var list = new ObservableCollection<ICalculation>(calculationService.Calculations);

				if (selectedCalculation == null)
					SelectedCalculation = list.FirstOrDefault();

				return list;
			}
		}

		public ICalculation SelectedCalculation
		{
			get
			{
				return selectedCalculation;
			}

			set
			{
				if (value != selectedCalculation)
				{
					selectedCalculation = value;

					if (selectedCalculation != null)
					{
						// The configuration screen is created with no buttons of its own; saving
						// and reverting go through this screen's IPersist overrides.
						SelectedCalculationVM = selectedCalculation.ViewModelFactory.CreateConfigurationViewModel(DialogButtons.None);
					}
					else
					{
						SelectedCalculationVM = null;
					}

					NotifyOfPropertyChange(() => this.SelectedCalculation);
				}
			}
		}

		public SaveableScreen SelectedCalculationVM
		{
			get { return selectedCalculationVM; }
			set
			{
				if (value != selectedCalculationVM)
				{
					// The outgoing screen is closed with TryDeactivate(true) before the new one is
					// activated, so only one configuration screen is active at a time.
					if (selectedCalculationVM != null)
						selectedCalculationVM.TryDeactivate(true);

					selectedCalculationVM = value;

					if (selectedCalculationVM != null)
						selectedCalculationVM.TryActivate();

					NotifyOfPropertyChange(() => this.SelectedCalculationVM);
					// The header shows the runtime type name of the selected calculation, so it
					// changes whenever the screen changes.
					NotifyOfPropertyChange(() => this.HeaderDisplayName);
				}
			}
		}

		public string HeaderDisplayName
		{
			get
			{
				return selectedCalculation?.GetType().Name ?? string.Empty;
			}
		}

		#region Commands

		#region AddCalculationCommand

		RelayCommand addCalculationCommand;

		public ICommand AddCalculationCommand
		{
			get
			{
				if (addCalculationCommand == null)
				{
					addCalculationCommand = new RelayCommand(param =>
					{
						AddCalculation();
					},
					param =>
					{
						return CanAddCalculation;
					});
				}

				return addCalculationCommand;
			}
		}

		private void AddCalculation()
		{
			int i = 0;

			string name;

			// Picks the lowest free number. With type "X" and existing "X-1" and "X-2", the loop
			// tries X-1 and X-2 and settles on X-3. Gaps are reused: if only "X-2" exists, the
			// name is "X-1".
			do
			{
				i++;

				name = $"{SelectedCalculationType}-{i}";

			} while (calculationService.Calculations.Select(c => c.Name).Contains(name));

			var calculation = CalculationFactory.Create(SelectedCalculationType, name);

			// The new calculation is loaded and its OnLoaded called before it joins the service.
			// The config is saved afterwards, and selecting it last creates its configuration
			// screen.
			calculation.Load();
			calculation.OnLoaded();

			calculationService.Add(calculation);

			NotifyOfPropertyChange(() => this.Calculations);

			calculationService.SaveConfig();

			this.SelectedCalculation = calculation;
		}

		private bool CanAddCalculation
		{
			get
			{
				return ElleVo.Common.Security.IsAdministrator;
			}
		}

		#endregion

		#region RemoveCalculationCommand

		RelayCommand removeCalculationCommand;

		public ICommand RemoveCalculationCommand
		{
			get
			{
				if (removeCalculationCommand == null)
				{
					removeCalculationCommand = new RelayCommand(param =>
					{
						RemoveCalculation();
					},
					param =>
					{
						return CanRemoveCalculation;
					});
				}

				return removeCalculationCommand;
			}
		}

		private void RemoveCalculation()
		{
			var calculation = this.selectedCalculation;

			if (calculation != null)
			{
				if (ElleVo.Framework.MessageBox.Show($"This will remove calculation {calculation.Name}.\r\nContinue?", "Confirm", ElleVo.Framework.MessageBoxButton.YesNo, ElleVo.Framework.MessageBoxImage.Question, ElleVo.Framework.MessageBoxButton.No) == ElleVo.Framework.MessageBoxResult.Yes)
				{
					calculationService.Remove(calculation);

					NotifyOfPropertyChange(() => this.Calculations);

					// The selection moves to the first remaining calculation, or to null when none
					// are left, which also replaces or clears the configuration screen.
					this.SelectedCalculation = calculationService.Calculations.FirstOrDefault();

					CalculationService.SaveConfig();
				}
			}
		}

		private bool CanRemoveCalculation
		{
			get
			{
				return ElleVo.Common.Security.IsAdministrator;
			}
		}

		#endregion

		#endregion

		#region IPersist

		/// <summary>
		/// Only the configuration screen currently shown is consulted; unsaved edits on an earlier
		/// selection were already dropped when it was deactivated.
		/// </summary>
		public override bool HasChanges()
		{
			if (this.SelectedCalculationVM == null)
				return false;

			return this.SelectedCalculationVM.HasChanges();
		}

		public override void SaveChanges()
		{
			if (this.SelectedCalculationVM != null)
			{
				// The child's changes are applied first so that SaveConfig persists them, and then
				// the list is rebuilt.
				this.SelectedCalculationVM.SaveChanges();

				calculationService.SaveConfig();

				NotifyOfPropertyChange(() => this.Calculations);
			}
		}

		public override void RevertChanges()
		{
			if (this.SelectedCalculationVM != null)
			{
				this.SelectedCalculationVM.RevertChanges();
			}
		}
		#endregion
	}
}
