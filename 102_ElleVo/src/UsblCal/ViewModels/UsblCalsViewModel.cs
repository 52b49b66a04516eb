/*
 * Presents the USBL calibrations and calibration controls held by a calibration service as
 * editable, selectable lists, and drives import, add, remove, finalize and discard actions against
 * that service. The constructor copies the service's collections into local bindable lists, which
 * act as a working copy. SaveChangesAsync and RevertChanges later reconcile that copy with the
 * service. While the screen is active, service events keep the lists and the selection current.
 * Selecting a calibration or a control builds and activates a child view model for it, and
 * selecting one kind clears the other, so only one detail view is live at a time.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Events;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Maps;
using ElleVo.UsblCal.Import;
using ElleVo.UsblCal.Models;
using ElleVo.Waypoints;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ElleVo.Common;
using System.Diagnostics;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;



namespace ElleVo.UsblCal.ViewModels
{
    /// <summary>
    /// Acts as the host for the add and remove buttons through IAddRemoveAsync, so CanAdd,
    /// AddAsync, CanRemove and RemoveAsync are what those buttons call.
    /// </summary>
    public class UsblCalsViewModel : AsyncSaveableScreen, IAddRemoveAsync
    {
        /// <summary>
        /// Source of truth for calibrations, controls, licensing and persistence. Every list here
        /// is compared against it when saving or reverting.
        /// </summary>
        private IUsblCalibrationService service;
        private UsblCalibration selectedUsblCalibration;
        private UsblCalViewModel selectedUsblCalibrationVM;
        private UsblCalibrationControl selectedUsblCalibrationControl;
        private UsblCalibrationControlViewModel selectedUsblCalibrationControlViewModel;
        /// <summary>
        /// The buttons argument is passed to the base screen and defaults to OK plus Cancel.
        /// </summary>
        public UsblCalsViewModel(IUsblCalibrationService service, DialogButtons buttons = DialogButtons.OK | DialogButtons.Cancel)
            : base(buttons)
        {
            this.service = service;
            this.AddRemoveButtonsViewModel = new AddRemoveButtonsAsyncViewModel(AddRemoveButtons.All, this);
            UsblCalibrations = new BindableCollection<UsblCalibration>();
            UsblCalibrationControls = new BindableCollection<UsblCalibrationControl>();

            // Snapshot copy: later changes to the service only reach these lists through the event
            // handlers subscribed in OnActivate, or through RevertChanges.
            foreach (var dep in service.UsblCalibrations)
            {
                this.UsblCalibrations.Add(dep);
            }

            foreach (var dep in service.UsblCalibrationControls)
            {
                this.UsblCalibrationControls.Add(dep);
            }

            // Each menu header is paired with a key string that Import passes unchanged to
            // ImportUsblCal.Import.
            ImportMenuCommands = new BindableCollection<MenuCommand>();
            AddParameter("Hipap File", "hipap");
            AddParameter("Winfrog File", "wf");
            AddParameter("User Defined", "custom");
            AddParameter("Load from DB", "loadfromdb");
        }

        /// <summary>
        /// Subscribes only while active, so a deactivated screen does not keep reacting to service
        /// changes.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            service.UsblCalibrationAdded += OnCalibrationAdded;
            service.UsblCalibrationRemoved += OnCalibrationRemoved;
            service.UsblCalibrationControlAdded += OnCalibrationControlAdded;
            service.UsblCalibrationControlRemoved += OnCalibrationControlRemoved;
        }

        /// <summary>
        /// Unsubscribes the same four handlers that OnActivate added, so repeated activate and
        /// deactivate cycles do not stack duplicate handlers.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            service.UsblCalibrationAdded -= OnCalibrationAdded;
            service.UsblCalibrationRemoved -= OnCalibrationRemoved;
            service.UsblCalibrationControlAdded -= OnCalibrationControlAdded;
            service.UsblCalibrationControlRemoved -= OnCalibrationControlRemoved;
        }

        /// <summary>
        /// Appends the new calibration and selects it, which also clears any selected control and
        /// opens a detail view for it.
        /// </summary>
        private void OnCalibrationAdded(object sender, EventArgs<UsblCalibration> e)
        {
            UsblCalibrations.Add(e.Value);
            SelectedUsblCalibration = e.Value;
        }

        /// <summary>
        /// After removal, selection falls back to the last remaining calibration, or to null when
        /// the list is empty, which closes the detail view.
        /// </summary>
        private void OnCalibrationRemoved(object sender, EventArgs<UsblCalibration> e)
        {
            this.UsblCalibrations.Remove(e.Value);
            SelectedUsblCalibration = UsblCalibrations.LastOrDefault();
        }

        private void OnCalibrationControlAdded(object sender, EventArgs<UsblCalibrationControl> e)
        {
            UsblCalibrationControls.Add(e.Value);
            SelectedUsblCalibrationControl = e.Value;
        }

        private void OnCalibrationControlRemoved(object sender, EventArgs<UsblCalibrationControl> e)
        {
            this.UsblCalibrationControls.Remove(e.Value);
            SelectedUsblCalibrationControl = UsblCalibrationControls.LastOrDefault();
        }

        public bool IsFeatureLicensed
        {
            get
            {
                return service.IsFeatureLicensed;
            }
        }


        /// <summary>
        /// True exactly when the service reports the feature as unlicensed.
        /// </summary>
        public bool ShowNagScren
        {
            get { return !IsFeatureLicensed; }
        }

        /// <summary>
        /// Local working list. It can differ from service.UsblCalibrations until SaveChangesAsync
        /// or RevertChanges reconciles the two.
        /// </summary>
        public BindableCollection<UsblCalibration> UsblCalibrations
        {
            get;
            set;
        }

        public BindableCollection<UsblCalibrationControl> UsblCalibrationControls
        {
            get;
            set;
        }

        /// <summary>
        /// Selecting a calibration replaces the detail view model. Setting the same value again is
        /// ignored, so the detail view is not rebuilt.
        /// </summary>
        public UsblCalibration SelectedUsblCalibration
        {

            get
            {
                return selectedUsblCalibration;
            }
            set
            {
                if (selectedUsblCalibration != value)
                {
                    selectedUsblCalibration = value;
                    // Clearing the control selection keeps calibration and control selection
                    // mutually exclusive. The control setter's null branch does not touch this
                    // property, so there is no recursion.
                    if (selectedUsblCalibration != null)
                    {
                        SelectedUsblCalibrationControl = null;
                        SelectedUsblCalibrationVM = new UsblCalViewModel(selectedUsblCalibration, IoC.Get<IWaypointService>(), DialogButtons.None);
                    }
                    else
                        SelectedUsblCalibrationVM = null;

                    NotifyOfPropertyChange(() => SelectedUsblCalibration);
                }
            }

        }



        /// <summary>
        /// Closes the previous detail view model before activating the new one, so at most one
        /// calibration detail view is active.
        /// </summary>
        public UsblCalViewModel SelectedUsblCalibrationVM
        {
            get
            {
                return selectedUsblCalibrationVM;
            }
            set
            {
                if (selectedUsblCalibrationVM != value)
                {
                    if (selectedUsblCalibrationVM != null)
                    {
                        selectedUsblCalibrationVM.TryDeactivate(close: true);
                    }

                    selectedUsblCalibrationVM = value;

                    if (selectedUsblCalibrationVM != null)
                    {
                        selectedUsblCalibrationVM.TryActivate();
                    }

                    NotifyOfPropertyChange(() => SelectedUsblCalibrationVM);
                }
            }
        }

        /// <summary>
        /// Unlike the calibration setter, this one runs even when the same value is assigned again.
        /// Each non-null assignment builds a fresh control view model.
        /// </summary>
        public UsblCalibrationControl SelectedUsblCalibrationControl
        {

            get
            {
                return selectedUsblCalibrationControl;
            }
            set
            {
                {
                    selectedUsblCalibrationControl = value;
                    if (selectedUsblCalibrationControl != null)
                    {
                        // Clears the calibration selection, and through its setter closes the
                        // calibration detail view, so only the control detail is shown.
                        SelectedUsblCalibration = null;
                        SelectedUsblCalibrationControlViewModel = new UsblCalibrationControlViewModel(selectedUsblCalibrationControl, IoC.Get<IWaypointService>());
                    }
                    else
                        SelectedUsblCalibrationControlViewModel = null;

                    NotifyOfPropertyChange(() => SelectedUsblCalibrationControl);
                }
            }

        }

        /// <summary>
        /// Closes the previous control view model before activating the replacement, so at most one
        /// is active.
        /// </summary>
        public UsblCalibrationControlViewModel SelectedUsblCalibrationControlViewModel
        {
            get
            {
                return selectedUsblCalibrationControlViewModel;
            }
            set
            {
                if (selectedUsblCalibrationControlViewModel != value)
                {
                    if (selectedUsblCalibrationControlViewModel != null)
                    {
                        selectedUsblCalibrationControlViewModel.TryDeactivate(close: true);
                    }

                    selectedUsblCalibrationControlViewModel = value;

                    if (selectedUsblCalibrationControlViewModel != null)
                    {
                        selectedUsblCalibrationControlViewModel.TryActivate();
                    }

                    NotifyOfPropertyChange(() => SelectedUsblCalibrationControlViewModel);
                }
            }
        }


        private AsyncDelegateCommand<string> importCommand;
        /// <summary>
        /// Created lazily on first access and then reused. The string parameter is the import key,
        /// for example "hipap" or "wf".
        /// </summary>
        public ICommand ImportCommand
        {
            get
            {
                if (importCommand == null)
                {
                    importCommand = new AsyncDelegateCommand<string>(s => Import(s), (s) => CanImport());
                }
                return importCommand;
            }
        }

        /// <summary>
        /// Imports a calibration from the source named by parameter, refreshes its stations from
        /// configuration, hands it to the service and saves. Any exception, including one from the
        /// save, is reported in a message box instead of propagating.
        /// </summary>
        private async Task Import(string parameter)
        {
            try
            {
                UsblCalibration usblcal2 = await ImportUsblCal.Import(service.DatabaseService, parameter, service);
                usblcal2.UpdateStationsFromConfig();
                service.Add(usblcal2);
                // When the service's Added event has appended the import while the screen is
                // active, the last item is the new calibration, so it becomes selected.
                SelectedUsblCalibration = UsblCalibrations.LastOrDefault();

                // Marks the list as changed so HasChanges reports true even though the service
                // save follows.
                listChanged = true;
                await service.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                Framework.MessageBox.Show(ex.Message, "Error");
            }
        }


        /// <summary>
        /// Import is always allowed. The menu commands and ImportCommand rely on this.
        /// </summary>
        public bool CanImport()
        {
            return true;
        }

        public BindableCollection<MenuCommand> ImportMenuCommands
        {
            get;
        }

        /// <summary>
        /// Adds an import menu entry. A null parameter falls back to the header text, so
        /// AddParameter("X") imports with key "X". Each entry gets its own command instance.
        /// </summary>
        public void AddParameter(string header, string parameter = null)
        {
            if (parameter == null)
                parameter = header;

            ImportMenuCommands.Add(new MenuCommand(header, new AsyncDelegateCommand<string>(param => Import(param), param => CanImport()), parameter));
        }

        private RelayCommand finalizeUsblCalibrationCommand;
        public ICommand FinalizeUsblCalibrationCommand
        {
            get
            {
                return finalizeUsblCalibrationCommand ?? (finalizeUsblCalibrationCommand = new RelayCommand(param =>
                this.FinalizeUsblCalibration(),
                param => this.CanFinalizeUsblCalibration()));
            }
        }

        /// <summary>
        /// Asks for confirmation, then asks the service to finalize the selected control. The call
        /// is not awaited, so this returns before finalizing completes.
        /// </summary>
        private void FinalizeUsblCalibration()
        {

            var result = ElleVo.Framework.MessageBox.Show("Finalizing this USBL Calibration will prevent any further logging. Do you wish to proceed?", "Confirm Finalize Calibration", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxButton.No);

            if (result == MessageBoxResult.Yes)
            {
                service.FinalizeCalibrationAsync(selectedUsblCalibrationControl);
            }

        }

        /// <summary>
        /// Requires a selected control that is not currently logging. Finalize and discard share
        /// this gate.
        /// </summary>
        public bool CanFinalizeUsblCalibration()
        {
            return (selectedUsblCalibrationControl != null && selectedUsblCalibrationControl.IsLoggingActive == false);

        }
        private AsyncDelegateCommand discardUsblCalibrationCommand;
        public ICommand DiscardUsblCalibrationCommand
        {
            get
            {
                return discardUsblCalibrationCommand ?? (discardUsblCalibrationCommand = new AsyncDelegateCommand(() =>
                this.DiscardUsblCalibration(),
                () => CanDiscardUsblCalibration()));
            }
        }

        /// <summary>
        /// Asks for confirmation, then awaits the service discarding the selected control.
        /// </summary>
        private async Task DiscardUsblCalibration()
        {

            var result = ElleVo.Framework.MessageBox.Show("This will discard the selected usbl calibration, do you wish to proceed?", "Confirm Discard Calibration", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxButton.No);

            if (result == MessageBoxResult.Yes)
            {

                await service.DiscardCalibrationAsync(selectedUsblCalibrationControl);

            }


        }

        /// <summary>
        /// Same gate as finalize: a control must be selected and not logging.
        /// </summary>
        public bool CanDiscardUsblCalibration()
        {
            return (SelectedUsblCalibrationControl != null && SelectedUsblCalibrationControl.IsLoggingActive == false);
        }


        private DelegateCommand configureReportCommand;
        public ICommand ConfigureReportCommand
        {
            get
            {
                return configureReportCommand ?? (configureReportCommand = new DelegateCommand(ConfigureReport, CanConfigureReport));
            }
        }

        /// <summary>
        /// Report configuration is available only when Common.Security.IsUser is true.
        /// </summary>
        private bool CanConfigureReport()
        {
            if (Common.Security.IsUser)
                return true;

            return false;
        }
        private void ConfigureReport()
        {
            service.ConfigureReportOptions();
        }


        /// <summary>
        /// Set by Import and cleared by save and revert. It covers list-level changes that the
        /// child view model cannot report.
        /// </summary>
        private bool listChanged = false;

        /// <summary>
        /// Reports changes when the list was changed or when the open calibration detail view has
        /// unsaved edits. Edits in the control view model are not consulted.
        /// </summary>
        public override bool HasChanges()
        {
            if (listChanged)
                return true;

            if (selectedUsblCalibrationVM != null)
            {
                if (selectedUsblCalibrationVM.HasChanges())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Saves pending edits in the open calibration first, then reconciles lists. Example: local
        /// {A,B,C} against service {A,B,D} adds C to the service and marks D's Config.IsDeleted. D
        /// stays in the service collection.
        /// </summary>
        public override async Task SaveChangesAsync()
        {
            if (selectedUsblCalibrationVM != null)
            {
                if (selectedUsblCalibrationVM.HasChanges())
                    await SelectedUsblCalibrationVM.SaveChangesAsync();
            }

            // ToArray takes a snapshot of the difference, so the loop does not enumerate a
            // sequence that service.Add may change.
            var newCalibrations = UsblCalibrations.Except(service.UsblCalibrations).ToArray();
            foreach (var cal in newCalibrations)
            {
                service.Add(cal);
            }

            var deletedCalibrations = service.UsblCalibrations.Except(UsblCalibrations).ToArray();
            foreach (var cal in deletedCalibrations)
            {
                cal.Config.IsDeleted = true;
            }
            listChanged = false;
        }

        /// <summary>
        /// The synchronous save does nothing; saving goes through SaveChangesAsync.
        /// </summary>
        public override void SaveChanges()
        {
        }

        /// <summary>
        /// Discards edits in the open calibration, then rebuilds the local list from the service.
        /// Calibrations added only locally are dropped, and service calibrations missing locally
        /// return unless marked deleted.
        /// </summary>
        public override void RevertChanges()
        {
            listChanged = false;

            if (selectedUsblCalibrationVM != null)
            {
                if (selectedUsblCalibrationVM.HasChanges())
                    selectedUsblCalibrationVM.RevertChanges();
            }

            // Materialized before removing, because Except is lazy and would otherwise enumerate
            // UsblCalibrations while it is being modified.
            var newCalibrations = UsblCalibrations.Except(service.UsblCalibrations).ToArray();
            foreach (var calibration in newCalibrations)
            {
                UsblCalibrations.Remove(calibration);
            }

            // Filters on IsDeleted, so entries flagged deleted on the service side are not brought
            // back.
            var restoredCalibrations = service.UsblCalibrations.Except(UsblCalibrations).Where(s => s.IsDeleted == false).ToArray();
            foreach (var calibration in restoredCalibrations)
            {
                UsblCalibrations.Add(calibration);
            }
        }

        /// <summary>
        /// Removal needs supervisor rights and a selected calibration.
        /// </summary>
        public bool CanRemove()
        {
            return Common.Security.IsSupervisor && SelectedUsblCalibration != null;
        }

        /// <summary>
        /// After confirmation, flags the selected calibration deleted and persists that flag before
        /// removing it from the service. Only then is it disposed, so the save runs on a live
        /// object.
        /// </summary>
        public async Task RemoveAsync()
        {
            var result = ElleVo.Framework.MessageBox.Show("Are you sure you wish to delete this Usbl Calibration?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                var deleteCal = SelectedUsblCalibration;
                deleteCal.Config.IsDeleted = true;
                await deleteCal.SaveAsync();
                service.Remove(deleteCal);
                deleteCal.Dispose();

                // Reselects the last remaining calibration. If the service's Removed event already
                // removed the deleted one locally, this picks a surviving entry, or null when none
                // remain.
                SelectedUsblCalibration = UsblCalibrations.LastOrDefault();
            }
        }

        /// <summary>
        /// Adding needs supervisor rights and the service's own permission check.
        /// </summary>
        public bool CanAdd()
        {
            return Common.Security.IsSupervisor && service.CanAddCalibration();
        }

        /// <summary>
        /// Runs the service's calibration wizard behind a cancellable progress window. The
        /// cancellation source outlives the window because the window is closed inside the using
        /// block.
        /// </summary>
        public async Task AddAsync()
        {
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                var token = cancellationTokenSource.Token;
                var cancelCommand = new CancelCommand(cancellationTokenSource);
                var progressVM = new ProgressDialogViewModel(token, cancelCommand)
                {
                    DisplayName = "Creating new USBL Cal "
                };

                var windowMgr = IoC.Get<IWindowManager>();
                // The window is shown through the dispatcher on the UI thread, kept out of the
                // taskbar and given a fixed size.
                Application.Current.Dispatcher.Invoke(() => windowMgr.ShowWindow(progressVM, null, new Dictionary<string, object> { { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize } }));

                try
                {
                    // The progress dialog's token and Progress reporter go to the wizard, so the
                    // dialog's cancel command can stop it and the dialog shows its progress.
                    await service.AddLocalCalibrationWizardAsync(token, progressVM.Progress);
                }
                catch (Exception ex)
                {
                    // Errors are traced and shown as a generic message. The exception does not
                    // reach the caller.
                    Trace.WriteLine(ex.Message);
                    ElleVo.Framework.MessageBox.Show("Error in creating calibration");
                }
                finally
                {
                    // Runs on success, failure and cancellation, so the progress window always
                    // reports completion and closes.
                    progressVM.Progress.Report("Complete");
                    progressVM.TryClose();
                }

            }
        }



        public AddRemoveButtonsAsyncViewModel AddRemoveButtonsViewModel
        {
            get;
            set;
        }


    }
}
