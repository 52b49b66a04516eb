/*
 * Backs a screen for managing the horizontal coordinate reference systems and datum
 * transformations held in a shared GeodesyModel. The constructor subscribes to the model's Changed
 * event and builds two bindable lists of view models. It also builds a test-points view model that
 * shares the CRS list. Each later model change queues a rebuild that tries to keep the selected
 * position. Commands open modal wizards or dialogs and write the user's choice into the model; all
 * are enabled only for administrators, and some also need a selection. Dispose, or closing the
 * screen, detaches the Changed handler.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Views;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.Geodetics.ViewModels
{
	internal class ConfigureHorizontalCrsViewModel : Screen
	{
		// Data.
		protected GeodesyModel geodesy;
		private HorizontalCrsViewModel selectedHorizontalCrsViewModel;
		private TransformationViewModel selectedTransformationViewModel;
		/// <summary>
		/// Backs TransformTabSelected; AddCrs sets it through MoveToTransformTab when the user
		/// agrees to configure datum transforms for a newly added projected system.
		/// </summary>
		private bool transformTabSelected;

		// Constructors.
		public ConfigureHorizontalCrsViewModel(GeodesyModel geodesy, bool preferTestView = false)
		{
			// The model is checked before anything subscribes to it, because the Changed
			// subscription and every list rebuild dereference it.
			if (geodesy == null)
				throw new ArgumentNullException();
			this.geodesy = geodesy;
			geodesy.Changed += OnGeodesyChanged;
			DisplayName = "Configure Horizontal CRS";

			// Both collections must exist before the test-points view model is built, since it
			// receives the CRS collection itself. That same instance is only cleared and refilled,
			// never replaced, so it sees every rebuild.
			HorizontalCrsViewModels = new BindableCollection<HorizontalCrsViewModel>();
			TransformationViewModels = new BindableCollection<TransformationViewModel>();
			HorizontalCrsTestPointsViewModel = new HorizontalCrsTestPointsViewModel(geodesy, HorizontalCrsViewModels);
			// Set before the first UpdateFromModel because each TransformationViewModel copies
			// PreferTestView when it is built; changing the property later only affects lists
			// rebuilt afterwards.
			PreferTestView = preferTestView;
			UpdateFromModel();

			// This flag only gates the offer in AddCrs to make a newly added projected system the
			// working one; it does not disable SetWorkingCrsCommand.
			CanChangeWorking = true;
		}

		// This method is called to disable events of this object.
		public void Dispose()
		{
			// Detaches the same handler as OnDeactivate(true); removing a handler that is no
			// longer attached does nothing, so both may run.
			geodesy.Changed -= OnGeodesyChanged;
		}

		#region Public properties.

		// Datasource.
		public string DataSource
		{
			// Read from a static member of GeodesyModel, so the value does not depend on this
			// instance's model.
			get { return GeodesyModel.EpsgDataSource; }
		}

		public bool CanChangeWorking { get; set; }

		// Describes preference of view.
		public bool PreferTestView { get; set; }

		// Horizontal CRS viewmodels.
		public BindableCollection<HorizontalCrsViewModel> HorizontalCrsViewModels { get; private set; }

		public HorizontalCrsViewModel SelectedHorizontalCrsViewModel
		{
			get { return selectedHorizontalCrsViewModel; }
			set
			{
				// Notification is raised only when a different item is assigned; the list rebuilds
				// assign through this setter, so bindings follow the restored selection.
				if (value != selectedHorizontalCrsViewModel)
				{
					selectedHorizontalCrsViewModel = value;
					NotifyOfPropertyChange(() => SelectedHorizontalCrsViewModel);
				}
			}
		}

		// Horizontal tranform viewmodels.
		public BindableCollection<TransformationViewModel> TransformationViewModels { get; private set; }

		public TransformationViewModel SelectedTransformationViewModel
		{
			get { return selectedTransformationViewModel; }
			set
			{
				// Same rule as the CRS selection: the transformation rebuild assigns here and only
				// a different item raises notification.
				if (value != selectedTransformationViewModel)
				{
					selectedTransformationViewModel = value;
					NotifyOfPropertyChange(() => SelectedTransformationViewModel);
				}
			}
		}

		// View model for Horizontal CRS test points.
		public HorizontalCrsTestPointsViewModel HorizontalCrsTestPointsViewModel { get; private set; }

		#endregion // Public Properties

		#region Private methods.

		// Update model.
		private void UpdateFromModel()
		{
			// The three refreshes run in this order. An exception in any of them is traced and
			// swallowed, so the later ones are skipped and a list may be left partly rebuilt.
			try
			{
				UpdateHorizontalCrsesFromModel();
				UpdateTransformationsFromModel();
				HorizontalCrsTestPointsViewModel.UpdateFromModel();
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(
					"Failed to update Horizontal CRS view from model. " + e.Message,
					"Geodesy View Update");
			}
		}

		private void UpdateHorizontalCrsesFromModel()
		{
			// Remember the selected index.
			int selIndex = HorizontalCrsViewModels.IndexOf(SelectedHorizontalCrsViewModel);

			// Clear the viewmodels.
			HorizontalCrsViewModels.Clear();

			// Rebuild the viewmodels to match the model.
			foreach (var hCrsy in geodesy.HorizontalCrsSystems)
			{
				HorizontalCrsViewModels.Add(HorizontalCrsViewModel.Create(hCrsy, geodesy));
			}

			// Restore the selected index -- make sure it is within range.
			selIndex = MathHelpers.Clamp(selIndex, -1, HorizontalCrsViewModels.Count - 1);
			// Index 0 and -1 both take the else branch; FirstOrDefault gives the same item as
			// index 0, or null when the list is empty.
			if (selIndex > 0)
				SelectedHorizontalCrsViewModel = HorizontalCrsViewModels[selIndex];
			else
				SelectedHorizontalCrsViewModel = HorizontalCrsViewModels.FirstOrDefault();
		}

		private void UpdateTransformationsFromModel()
		{
			// Remember the selected index.
			int selIndex = TransformationViewModels.IndexOf(SelectedTransformationViewModel);

			// Clear the viewmodels.
			TransformationViewModels.Clear();

			// Rebuild the viewmodels to match the model.
			foreach (var htrans in geodesy.Transformations)
			{
				// Each new transformation view model copies the screen's current PreferTestView.
				TransformationViewModels.Add(
					new TransformationViewModel(htrans) { PreferTestView = PreferTestView });
			}

			// Restore the selected index -- make sure it is within range.
			selIndex = MathHelpers.Clamp(selIndex, -1, TransformationViewModels.Count - 1);
			if (selIndex > 0)
				SelectedTransformationViewModel = TransformationViewModels[selIndex];
			else
				SelectedTransformationViewModel = TransformationViewModels.FirstOrDefault();
		}

		#endregion // Private Methods

		#region Horizontal CRS Commands.

		public ICommand AddCrsCommand
		{
			get
			{
				// Each read builds a new RelayCommand whose canExecute lambda reads CanAddCrs on
				// every query, so administrator status is checked each time rather than captured
				// once.
				return new RelayCommand(
					(param) => AddCrs(), // execute
					(param) => CanAddCrs);  // canExecute
			}
		}

		private void AddCrs()
		{
			// Geographic 2D, projected and geocentric systems are offered together by combining
			// the group flags.
			var crsViewModel = new SearchCrsViewModel(
				CrsGroupsTypes.Geographic2D | CrsGroupsTypes.Projected | CrsGroupsTypes.Geocentric);
			// Open dialog to get user selection.
			var dialog = new SelectCrsWizard
			{
				DataContext = crsViewModel,
				Owner = Application.Current.MainWindow,
				SizeToContent = SizeToContent.Manual,
				Height = 500,
				Width = 1000,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				MaxHeight = Application.Current.MainWindow.Height,
				MaxWidth = Application.Current.MainWindow.Width,
				ShowInTaskbar = false
			};

			// The wizard is modal, sized 1000 by 500 and capped at the main window's size. Both a
			// null and a false result count as cancel through GetValueOrDefault.
			bool? result = dialog.ShowDialog();
			if (!result.GetValueOrDefault() || crsViewModel.SelectedItem == null)
				return;

			var crs = crsViewModel.SelectedCrsViewModel.CoordRefSystem;
			// A selected entry with no coordinate reference system ends the command without a
			// message.
			if (crs == null)
				return;

			// Systems marked as not implemented are reported with a warning and never reach the
			// model.
			if (!crs.Implemented)
			{
				MessageBox.Show(
					string.Format("CRS {0} is not currently supported.", crs.coord_ref_sys_name),
					"CRS Not Supported",
					MessageBoxButton.OK,
					MessageBoxImage.Warning);
				return;
			}

			// Add the Horizontal CRS to the model.
			try
			{
				// The Changed handler rebuilds the list through the dispatcher without blocking,
				// so the list is rebuilt here before the lookup below.
				geodesy.AddHorizontalCrs(HorizontalCrsFactory.Create(crs));
				UpdateFromModel();

				if (HorizontalCrsViewModels != null && HorizontalCrsViewModels.Count() > 0)
				{
					// Matching is by catalogue code; if no item matches, the selection becomes
					// null and the prompts below are skipped.
					SelectedHorizontalCrsViewModel = HorizontalCrsViewModels.FirstOrDefault(
					s => s.Code == crs.coord_ref_sys_code);

					// If this is a projected, offer to set to working.
					if (SelectedHorizontalCrsViewModel != null
						&& SelectedHorizontalCrsViewModel.Kind == "projected")
					{

						// The working-CRS prompt appears only for projected systems and only while
						// CanChangeWorking is true. A Yes answer calls SetWorkingCrs, which acts
						// on the selection just assigned.
						if (CanChangeWorking && MessageBox.Show(
									string.Format("Do you wish to set coordinate reference system " +
										"{0} (code: {1}) to working?",
										SelectedHorizontalCrsViewModel.Name, SelectedHorizontalCrsViewModel.Code),
								"New CRS Added",
								MessageBoxButton.YesNo,
								MessageBoxImage.Question) == MessageBoxResult.Yes)
							SetWorkingCrs();

						// If this projected is derived from a geographic, offer to set datum transforms.
						if (SelectedHorizontalCrsViewModel.CoordinateReferenceSystemViewModel.HasSourceGeogCoordRefSystem)
						{
							// The datum-transform offer is asked whatever the working-CRS answer
							// was. Yes only switches to the transformations tab and changes
							// nothing in the model.
							string dName = SelectedHorizontalCrsViewModel.CoordinateReferenceSystemViewModel.SourceGeographicCrsName;
							if (MessageBox.Show(string.Format("Do you wish to configure datum transforms between {0} and other datums?", dName),
								"Configure Datum Transforms", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
							{
								MoveToTransformTab();
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions from adding the system or from SetWorkingCrs are shown by their
				// innermost message. UpdateFromModel traces its own failures, so they do not reach
				// here.
				MessageBox.Show(e.GetBaseException().Message, "Error Adding CRS", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}
		private void MoveToTransformTab()
		{
			TransformTabSelected = true;
		}

		public bool TransformTabSelected
		{
			get { return transformTabSelected; }
			set
			{
				// Notification is raised on every assignment, even when the value is unchanged, so
				// setting true again still signals the view.
				transformTabSelected = value;
				NotifyOfPropertyChange(() => TransformTabSelected);
			}
		}
		private bool CanAddCrs
		{
			// Adding a system, editing user systems and adding transforms need only administrator
			// rights. Removing a system or setting it as working also depends on the selection.
			get { return Common.Security.IsAdministrator; }
		}

		public ICommand EditUserCrsCommand
		{
			get
			{
				return new RelayCommand(
					(param) => EditUserCrs(), // execute
					(param) => CanEditUserCrs);  // canExecute
			}
		}

		private void EditUserCrs()
		{
			// Create the View Model and set it to the DataContext for the dialog.
			var dataContext = new EditUserProjectedCrsViewModel(geodesy);

			// Open dialog to get user to change contents.
			var dialog = new EditUserProjectedCrsesView
			{
				DataContext = dataContext,
				Owner = Application.Current.MainWindow,
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				MaxHeight = Application.Current.MainWindow.Height,
				MaxWidth = Application.Current.MainWindow.Width,
				ShowInTaskbar = false
			};

			// The dialog result is not used. This list refreshes only if the edits raise the
			// model's Changed event.
			bool? result = dialog.ShowDialog();
		}

		private bool CanEditUserCrs
		{
			get { return Common.Security.IsAdministrator; }
		}

		public ICommand RemoveCrsCommand
		{
			get
			{
				return new RelayCommand(
					(param) => RemoveCrs(), // execute
					(param) => CanRemoveCrs);  // canExecute
			}
		}

		private void RemoveCrs()
		{
			// The model's CanRemoveHorizontalCrs check is repeated here, not only in CanRemoveCrs,
			// before the user is asked.
			if (selectedHorizontalCrsViewModel != null && geodesy.CanRemoveHorizontalCrs(selectedHorizontalCrsViewModel.HorizontalCrs))
			{
				string crsName = String.Format("{0}, {1}", selectedHorizontalCrsViewModel.HorizontalCrs.CrsName, selectedHorizontalCrsViewModel.HorizontalCrs.CrsCode);
				if (MessageBox.Show(String.Format(LocalizedResources.Strings.RemoveCRSPromptMessage, crsName), LocalizedResources.Strings.RemoveCRSPromptCaption, MessageBoxButton.YesNo) ==  MessageBoxResult.Yes)
				{
					// No rebuild happens here; any refresh of the list comes through
					// OnGeodesyChanged.
					geodesy.RemoveHorizontalCrs(selectedHorizontalCrsViewModel.HorizontalCrs);
				}
			}
		}

		private bool CanRemoveCrs
		{
			get
			{
				if (!Common.Security.IsAdministrator) return false;

				return selectedHorizontalCrsViewModel != null
					&& geodesy.CanRemoveHorizontalCrs(selectedHorizontalCrsViewModel.HorizontalCrs);
			}
		}

		public ICommand SetWorkingCrsCommand
		{
			get
			{
				return new RelayCommand(
					(param) => SetWorkingCrs(), // execute
					(param) => CanSetWorkingCrs);  // canExecute
			}
		}

		private void SetWorkingCrs()
		{
			if (selectedHorizontalCrsViewModel != null)
			{
				// The as cast yields null for a selection that is not an IProjectedCrs, and that
				// null is passed to the model unchanged.
				geodesy.SetWorkingHorizontalCrs(selectedHorizontalCrsViewModel.HorizontalCrs as IProjectedCrs);
			}
		}

		private bool CanSetWorkingCrs
		{
			get
			{
				if (!Common.Security.IsAdministrator) return false;

				return selectedHorizontalCrsViewModel != null
					&& geodesy.CanSetWorkingHorizontalCrs(selectedHorizontalCrsViewModel.HorizontalCrs as IProjectedCrs);
			}
		}

		public ICommand ChangeTransformationCommand
		{
			get
			{
				return new RelayCommand(
					(param) => ChangeTransformation(), // execute
					(param) => CanChangeTransformation);  // canExecute
			}
		}

		private void ChangeTransformation()
		{
			if (selectedTransformationViewModel != null)
			{
				// Pass the current transformation info to the
				// view model, so we can open the dialog in
				// the correct configuration.
				Transformation transform = selectedTransformationViewModel.Transformation;
				// Pass the current transform, so we can reopen in the correct configuration.
				var viewModel = new SearchTransformationViewModel(
					transform.Source.CrsCode, transform.Target.CrsCode, false);

				// Open dialog to get user selection.
				var dialog = new SelectTransformationWizard
				{
					DataContext = viewModel,
					Owner = Application.Current.MainWindow,
					SizeToContent = SizeToContent.WidthAndHeight,
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
					MaxHeight = Application.Current.MainWindow.Height,
					MaxWidth = Application.Current.MainWindow.Width,
					ShowInTaskbar = false
				};

				bool? result = dialog.ShowDialog();
				// Cancel, a null result or no chosen operation leaves the model unchanged.
				if (!result.GetValueOrDefault() || viewModel.SelectedTransformViewModel == null)
					return;

				CoordinateOperation cOp = viewModel.SelectedTransformViewModel.CoordOp;
				if (cOp == null)
					return;
				if (!cOp.Implemented)
				{
					MessageBox.Show(
						string.Format("Transformation {0} is not currently supported.", cOp.coord_op_name),
						"Transformation Not Supported",
						MessageBoxButton.OK,
						MessageBoxImage.Warning);
					return;
				}

				// Replace the Horizontal Transformation in the model.
				try
				{
					EpsgTransformation epsgTransform = null;
					// This keeps the new transformation in the operation's direction. For an
					// existing A-to-B entry, an operation whose source code is A gives A to B; any
					// other source code gives B to A.
					if (cOp.source_crs_code == transform.Source.CrsCode)
					{
						epsgTransform = new EpsgTransformation(transform.Source, transform.Target, cOp);
					}
					else
					{
						epsgTransform = new EpsgTransformation(transform.Target, transform.Source, cOp);
					}

					// The old and new instances are both handed to the model; this method does not
					// rebuild the list itself.
					this.geodesy.ReplaceTransform(transform, epsgTransform);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.GetBaseException().Message, "Error Configuring Transformation", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
		}

		private bool CanChangeTransformation
		{
			get
			{
				if (!Common.Security.IsAdministrator) return false;

				// Enabled for administrators whenever any transformation is selected; the
				// replacement operation is only checked after the dialog closes.
				return selectedTransformationViewModel != null
					? true
					: false;
			}
		}
		public ICommand AddNewTransformCommand
		{
			get
			{
				return new RelayCommand(
					(param) => AddNewTransform(), // execute
					(param) => CanAddNewTransform);  // canExecute
			}
		}

		private void AddNewTransform()
		{
			//create viewmodel and show the dialog
			var viewModel = new EditHorizontalTransformViewModel(this.geodesy);

			var dialog = new EditHorizontalTransformView
			{
				DataContext = viewModel,
				Owner = Application.Current.MainWindow,
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				MaxHeight = Application.Current.MainWindow.Height,
				MaxWidth = Application.Current.MainWindow.Width,
				ShowInTaskbar = false
			};

			// The result is discarded; the transformation list refreshes only through
			// OnGeodesyChanged.
			dialog.ShowDialog();
		}

		private bool CanAddNewTransform
		{
			get { return Common.Security.IsAdministrator; }
		}

		#endregion // Horizontal CRS Commands

		#region Event handlers.
		/// <summary>   
		/// Handles a change of the geodesy model by refreshing the view models.   
		/// </summary>       
		/// <param name="sender">The source of the event.</param>   
		/// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>  
		private void OnGeodesyChanged(object sender, EventArgs e)
		{
			// UpdateFromModel is not called directly. It is passed through InvokeWithoutBlocking
			// to the dispatcher of the thread that raised Changed. This is why AddCrs rebuilds the
			// lists itself before looking up a new item.
			Dispatcher.CurrentDispatcher.InvokeWithoutBlocking(UpdateFromModel);
		}
		#endregion // Event handlers

		protected override void OnDeactivate(bool close)
		{
			// Only a real close detaches the handler; a deactivation that leaves the screen open
			// keeps the lists following the model.
			if (close)
			{
				this.geodesy.Changed -= OnGeodesyChanged;
			}
			base.OnDeactivate(close);
		}
	}
}
