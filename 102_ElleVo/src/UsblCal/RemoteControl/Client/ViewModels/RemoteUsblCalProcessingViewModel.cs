/*
 * Tool pane that lists finalized USBL calibrations from a remote service and loads a chosen one
 * for viewing. QueryCommand clears and refills Calibrations. ProcessCommand fetches the
 * calibration for SelectedItem by its database id and assigns it to SelectedUsblCalibration; that
 * setter builds a UsblCalViewModel, and the view-model setter deactivates the old one and
 * activates the new one. Both commands open a non-resizable progress window with a cancel command,
 * trace the error message and show a message box on failure, and close the window in every case. A
 * row must be selected, normally after a query, before processing is enabled.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Framework.ViewModels;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.ViewModels;
using ElleVo.Waypoints;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElleVo.UsblCal.RemoteControl.Client.ViewModels
{
    public class RemoteUsblCalProcessingViewModel : Tool
    {
        private readonly RemoteUsblCalService service;
        /// <summary>
        /// Row chosen from Calibrations; ProcessCommand is enabled only while it is set.
        /// </summary>
        private UsblCalReference selectedItem;
        private AsyncDelegateCommand resyncCommand;
        private UsblCalibration selectedUsblCalibration;
        private UsblCalViewModel selectedUsblCalibrationVM;
        private AsyncDelegateCommand processCommand;

        public RemoteUsblCalProcessingViewModel(RemoteUsblCalService service)
        {
            DisplayName = "USBL Calibration Processing";
            this.service = service;
            Calibrations = new BindableCollection<UsblCalReference>();
        }

        public override PaneLocation PreferredLocation
        {
            get { return PaneLocation.Left; }
        }

        public BindableCollection<UsblCalReference> Calibrations { get; }

        public UsblCalReference SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Setting an equal value raises no change notification.
                if (Equals(value, selectedItem))
                {
                    return;
                }

                selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        public ICommand QueryCommand
        {
            get
            {
                if (resyncCommand == null)
                {
                    // The command is built on first access and then reused. CanResync always
                    // returns true, so querying is always enabled.
                    resyncCommand = new AsyncDelegateCommand(() => QueryAsync(), () => CanResync());
                }

                return resyncCommand;
            }
        }

        private async Task QueryAsync()
        {
            // The token source is disposed when the using block ends, after the finally block has
            // closed the dialog.
            using (var finalizedCts = new CancellationTokenSource())
            {
                var token1 = finalizedCts.Token;
                var cancelFinalized = new CancelCommand(finalizedCts);
                var progressVM = new ProgressDialogViewModel(token1, cancelFinalized)
                {
                    DisplayName = "Query active usbl cals"
                };

                var windowMgr = IoC.Get<IWindowManager>();
                // The window is shown synchronously on the UI thread before the query starts, so
                // progress reports have a visible target.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    windowMgr.ShowWindow(progressVM, null, new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "ShowInTaskbar", false },
                        { "ResizeMode", System.Windows.ResizeMode.NoResize }
                    });
                });

                try
                {
                    // Any exception from the query ends up here. The message goes to trace and the
                    // user sees a generic error.
                    await QueryAsync(token1, progressVM.Progress);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    Framework.MessageBox.Show("Error in querying calibrations");
                }
                finally
                {
                    // Runs on success, failure and cancellation alike, so the dialog never stays
                    // open.
                    progressVM.Progress.Report("Complete");
                    progressVM.TryClose();
                }
            }
        }

        private async Task QueryAsync(CancellationToken cancellationToken, IProgress<string> progress)
        {
            // Cleared before the call, so a failed query leaves an empty list rather than stale
            // entries.
            Calibrations.Clear();
            progress.Report("Querying finalized calibrations");
            Calibrations.AddRange(await service.QueryFinalizedCalibrationsAsync(cancellationToken));
            progress.Report("Query complete");
        }

        public bool CanResync()
        {
            return true;
        }

        public UsblCalibration SelectedUsblCalibration
        {
            get { return selectedUsblCalibration; }
            set
            {
                // Reference comparison: assigning the same instance again does not rebuild the
                // view model. A new instance gets a fresh UsblCalViewModel with no dialog buttons.
                if (!ReferenceEquals(selectedUsblCalibration, value))
                {
                    selectedUsblCalibration = value;

                    if (selectedUsblCalibration != null)
                    {
                        SelectedUsblCalibrationVM = new UsblCalViewModel(selectedUsblCalibration,
                            IoC.Get<IWaypointService>(), DialogButtons.None);
                    }
                    else
                    {
                        SelectedUsblCalibrationVM = null;
                    }

                    NotifyOfPropertyChange(() => SelectedUsblCalibration);
                }
            }
        }

        public UsblCalViewModel SelectedUsblCalibrationVM
        {
            get { return selectedUsblCalibrationVM; }
            set
            {
                if (!ReferenceEquals(selectedUsblCalibrationVM, value))
                {
                    // The old view model is deactivated and closed before the new one is
                    // activated, so at most one is active at a time.
                    selectedUsblCalibrationVM?.TryDeactivate(true);
                    selectedUsblCalibrationVM = value;
                    selectedUsblCalibrationVM?.TryActivate();
                    NotifyOfPropertyChange(() => SelectedUsblCalibrationVM);
                }
            }
        }

        public ICommand ProcessCommand
        {
            get
            {
                if (processCommand == null)
                {
                    // Execution depends on CanProcess, which requires a selected row.
                    processCommand = new AsyncDelegateCommand(() => Process(), () => CanProcess());
                }

                return processCommand;
            }
        }

        private async Task Process()
        {
            using (var finalizedCts = new CancellationTokenSource())
            {
                var token1 = finalizedCts.Token;
                var cancelFinalized = new CancelCommand(finalizedCts);
                var progressVM = new ProgressDialogViewModel(token1, cancelFinalized)
                {
                    DisplayName = "Retrieving finalized calibration"
                };

                var windowMgr = IoC.Get<IWindowManager>();
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    windowMgr.ShowWindow(progressVM, null, new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "ShowInTaskbar", false },
                        { "ResizeMode", System.Windows.ResizeMode.NoResize }
                    });
                });

                try
                {
                    // Captured before the await, so the id that is fetched and the row that is
                    // restored afterwards are the same, even if SelectedItem changes during
                    // retrieval. A null selection throws here and is reported through the catch
                    // below.
                    var retrievedItem = SelectedItem;
                    SelectedUsblCalibration =
                        await service.RetrieveFinalizedCalAsync(retrievedItem.DatabaseId, token1,
                            progressVM.Progress);
                    // After retrieval the selection stays on the calibration that was retrieved.
                    SelectedItem = retrievedItem;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    // The message is shown for any failure in retrieval, including one raised
                    // after a cancel.
                    Framework.MessageBox.Show("Error in creating calibration");
                }
                finally
                {
                    progressVM.Progress.Report("Complete");
                    progressVM.TryClose();
                }
            }
        }

        public bool CanProcess()
        {
            // Processing needs a row to take the database id from.
            return SelectedItem != null;
        }
    }
}
