/*
 * A tool pane that lists USBL calibrations active on a remote server and lets the user refresh the
 * list, open one for monitoring, create a new one, or mark the opened one finalized. Query,
 * Monitor and Create share one pattern: create a cancellation source, show a progress window
 * through the UI dispatcher, await the service call with that token and progress reporter, report
 * any exception in a message box, and close the window in finally. Monitor needs SelectedItem;
 * Finalize needs ActiveCalibration. Create and Finalize both reload the list through QueryAsync
 * afterwards.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Framework.ViewModels;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.RemoteControl.Client;
using ElleVo.UsblCal.ViewModels;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElleVo.Waypoints;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.RemoteControl.ViewModels
{
    public class RemoteUsblCalibrationsViewModel : Tool, IAddRemoveAsync
    {
        #region Constructor

        public RemoteUsblCalibrationsViewModel(RemoteUsblCalService service)
        {
            DisplayName = "Remote USBL Calibrations";
            this.service = service;
            ActiveCalibrations = new BindableCollection<UsblCalReference>();
            // The add/remove buttons view model gets this instance as its IAddRemoveAsync target.
            AddRemoveButtonsViewModel = new AddRemoveButtonsAsyncViewModel(AddRemoveButtons.Query, this);
        }

        #endregion
        #region Properties

        public override PaneLocation PreferredLocation => PaneLocation.BottomRight;

        public BindableCollection<UsblCalReference> ActiveCalibrations { get; }

        public UsblCalReference SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(value, selectedItem)) return;
                selectedItem = value;
                NotifyOfPropertyChange();
            }
        }

        #endregion
        #region Data Access

        // Query Command Plumbing
        private UsblCalReference selectedItem;
        /// <summary>
        /// The command is built on first access and cached. CanResync always returns true, so a
        /// query is always allowed.
        /// </summary>
        public ICommand QueryCommand => resyncCommand ?? (resyncCommand = new AsyncDelegateCommand(() => QueryAsync(), () => CanResync()));

        AsyncDelegateCommand resyncCommand;
        private readonly RemoteUsblCalService service;

        /// <summary>
        /// Wraps the list query in its own progress window. It is used by QueryCommand and by
        /// FinalizeUsblCalibration.
        /// </summary>
        private async Task QueryAsync()
        {
            #region Build ProgressDialog

            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                CancellationToken cancellationToken = cancellationTokenSource.Token;
                var cancellationButtonViewModel = new CancelCommand(cancellationTokenSource);

                // Create the Progress ViewModel
                var progressVM = new ProgressDialogViewModel(cancellationToken, cancellationButtonViewModel) { DisplayName = "Query active usbl cals" };

                // Create the window manager and show the progress dialog
                var windowMgr = IoC.Get<IWindowManager>();
                // Invoke is synchronous, so the window is created on the UI thread and already
                // shown before the query starts.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    windowMgr.ShowWindow(progressVM, null, new Dictionary<string, object>()
                    {
                        {"ShowInTaskbar", false},
                        {"ResizeMode", ResizeMode.NoResize}
                    });
                });
                #endregion

                // Every exception, including cancellation from the progress dialog, ends in the
                // same generic message. Only the exception text is traced.
                try
                {
                    await QueryAsync(cancellationToken, progressVM.Progress);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    MessageBox.Show("Error in querying calibrations");
                }
                finally
                {
                    // Runs on success, failure and cancellation alike, so the progress window
                    // always closes.
                    progressVM.Progress.Report("Complete");
                    progressVM?.TryClose();
                }
            }
        }

        /// <summary>
        /// The list is cleared before the service call, so it stays empty while the query runs, and
        /// also if the query throws.
        /// </summary>
        private async Task QueryAsync(CancellationToken cancellationToken, IProgress<string> progress)
        {
            ActiveCalibrations.Clear();
            progress.Report("Querying active calibrations");
            var calsAsync = await service.QueryActiveCalibrationsAsync(cancellationToken);
            ActiveCalibrations.AddRange(calsAsync);

            progress.Report("Query complete");
        }

        // Helper code
        public bool CanResync() => true;
        #endregion

        #region Monitor

        public UsblCalibrationControlViewModel ActiveCalibration
        {
            get => activeCalibration;
            set
            {
                if (Equals(value, activeCalibration)) return;
                activeCalibration = value;
                NotifyOfPropertyChange();
            }
        }
        /// <summary>
        /// Enabled only while a list entry is selected; see CanMonitor.
        /// </summary>
        public ICommand MonitorCommand => monitorCommand ?? (monitorCommand = new AsyncDelegateCommand(() => Monitor(), () => CanMonitor()));

        /// <summary>
        /// Fetches the full control object for the selected calibration and wraps it in a view
        /// model that becomes ActiveCalibration, replacing any previous one.
        /// </summary>
        private async Task Monitor()
        {
            #region Build ProgressDialog

            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                CancellationToken cancellationToken = cancellationTokenSource.Token;
                var cancellationButtonViewModel = new CancelCommand(cancellationTokenSource);

                // Create the Progress ViewModel
                var progressVM = new ProgressDialogViewModel(cancellationToken, cancellationButtonViewModel) { DisplayName = "Retrieving active calibration" };

                // Create the window manager and show the progress dialog
                var windowMgr = IoC.Get<IWindowManager>();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    windowMgr.ShowWindow(progressVM, null, new Dictionary<string, object>()
                    {
                        {"ShowInTaskbar", false},
                        {"ResizeMode", ResizeMode.NoResize}
                    });
                });
                #endregion

                try
                {
                    // SelectedItem.DatabaseId identifies which remote calibration to fetch.
                    // Progress messages from the service appear in the dialog.
                    UsblCalibrationControl control = await service.RetrieveRemoteCalControlAsync(SelectedItem.DatabaseId, cancellationToken, progressVM.Progress);
                    ActiveCalibration = new UsblCalibrationControlViewModel(control, IoC.Get<IWaypointService>());

                    ActiveCalibration.TryActivate();
                    // Afterwards the selection moves to the last entry in the list, or to null if
                    // the list is empty.
                    SelectedItem = ActiveCalibrations.LastOrDefault();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    MessageBox.Show("Error in creating calibration");
                }
                finally
                {
                    progressVM.Progress.Report("Complete");
                    progressVM?.TryClose();
                }
            }
        }

        /// <summary>
        /// Also used as the command's can-execute check.
        /// </summary>
        public bool CanMonitor()
        {
            return SelectedItem != null;
        }

        private UsblCalibrationControlViewModel activeCalibration;
        private AsyncDelegateCommand monitorCommand;
        private AsyncDelegateCommand finalizeUsblCalibrationCommand;
        private AsyncDelegateCommand createCommand;
        #endregion

        #region Finalize

        /// <summary>
        /// Enabled only once Monitor has set ActiveCalibration.
        /// </summary>
        public ICommand FinalizeUsblCalibrationCommand => finalizeUsblCalibrationCommand ?? (finalizeUsblCalibrationCommand = new AsyncDelegateCommand(() => FinalizeUsblCalibration(), () => CanFinalizeUsblCalibration()));

        /// <summary>
        /// Sets IsFinalized on the active control's calibration config and saves it, then runs the
        /// full query with its own progress window so the list reflects the change. This method
        /// does not catch exceptions itself.
        /// </summary>
        private async Task FinalizeUsblCalibration()
        {
            UsblCalibrationControl control = ActiveCalibration.Control;
            control.UsblCalibration.Config.IsFinalized = true;
            await control.UsblCalibration.SaveAsync();
            await QueryAsync();
        }

        public bool CanFinalizeUsblCalibration()
        {
            return ActiveCalibration!=null;
        }


        #endregion

        #region Create

        #region Command stuff

        public ICommand CreateCommand => createCommand ?? (createCommand = new AsyncDelegateCommand(() => Create(), () => CanCreate()));

        /// <summary>
        /// Creates the calibration and then reloads the list with the same token and progress
        /// reporter, so one Cancel in the dialog covers both steps. The last entry of the reloaded
        /// list is then selected.
        /// </summary>
        private async Task Create()
        {
            #region Build ProgressDialog
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                CancellationToken cancellationToken = cancellationTokenSource.Token;
                var cancellationButtonViewModel = new CancelCommand(cancellationTokenSource);

                // Create the Progress ViewModel
                var progressVM = new ProgressDialogViewModel(cancellationToken, cancellationButtonViewModel) { DisplayName = "Creating new USBL Cal on remote server" };

                // Create the window manager and show the progress dialog
                var windowMgr = IoC.Get<IWindowManager>();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    windowMgr.ShowWindow(progressVM, null, new Dictionary<string, object>()
                    {
                        {"ShowInTaskbar", false},
                        {"ResizeMode", ResizeMode.NoResize}
                    });
                });
                #endregion

                try
                {
                    await service.CreateNewRemoteCalAsync(cancellationToken, progressVM.Progress);
                    await QueryAsync(cancellationToken, progressVM.Progress);
                    SelectedItem = ActiveCalibrations.LastOrDefault();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    MessageBox.Show("Error in creating calibration");
                }
                finally
                {
                    progressVM.Progress.Report("Complete");
                    progressVM?.TryClose();
                }
            }
        }
        #endregion
        /// <summary>
        /// Creating a remote calibration requires supervisor rights.
        /// </summary>
        public bool CanCreate()
        {
            return Security.IsSupervisor;
        }
        #endregion
        #region Add/Remove methods
        /// <summary>Determines whether something can be added.</summary>
        /// <returns><c>true</c> if this instance can add; otherwise, <c>false</c>.</returns>
        public bool CanAdd()
        {
            // Add is always enabled.
            return true;
        }

        /// <summary>
        /// Adds something.
        /// </summary>
        public async Task AddAsync()
        {
            // Completes at once without changing any state.
            await Task.CompletedTask;
        }

        /// <summary>Determines whether something can be removed.</summary>
        /// <returns><c>true</c> if this instance can remove; otherwise, <c>false</c>.</returns>
        public bool CanRemove()
        {
            // Remove is always disabled, so RemoveAsync is not reachable through the buttons.
            return false;
        }

        /// <summary>
        /// Removes something.
        /// </summary>
        public async Task RemoveAsync()
        {
            // Completes at once without changing any state.
            await Task.CompletedTask;
        }
        #endregion

        #region AddRemoveButton Mgmt

        /// <summary>
        /// Gets or sets the add remove buttons view model.
        /// </summary>
        /// <value>The add remove buttons view model.</value>
        public AddRemoveButtonsAsyncViewModel AddRemoveButtonsViewModel { get; set; }
        #endregion
    }
}
