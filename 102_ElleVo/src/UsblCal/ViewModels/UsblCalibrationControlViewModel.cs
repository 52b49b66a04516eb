/*
 * Drives a USBL calibration logging screen around one shared UsblCalibrationControl. It builds one
 * StationDataMonitoringViewModel per station in the calibration, selects the first, and wraps the
 * control's data observer in a sensor status child. Selecting a step reloads that station's epochs
 * behind a progress window and a one-at-a-time gate, then shows a StationDataViewModel for it.
 * Commands start and stop logging, edit steps, settings and data sources, and open a waypoint
 * generator; the three edits save the calibration, and steps and settings also rebuild the step
 * list. While active, the periodic Update refreshes each step and the logging indicator, and
 * logging-state events refresh every binding.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;

using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

using ElleVo.PositionAverage.Models;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.Views;
using ElleVo.Waypoints;

namespace ElleVo.UsblCal.ViewModels
{
    public class UsblCalibrationControlViewModel : DispatcherPeriodicScreen
    {
        private readonly IWaypointService waypointService;

        private readonly UsblCalibrationControl control;
        private SensorStatusViewModel sensorStatusViewModel;
        private StationDataMonitoringViewModel selectedStep;
        /// <summary>
        /// Lets one station load run at a time: a second selection waits here until the earlier
        /// load's finally block releases it, so two loads never remove and re-add the same
        /// calibration's epochs at once.
        /// </summary>
        private readonly SemaphoreSlim stationLoadGate = new SemaphoreSlim(1, 1);

        private StationDataViewModel stationViewModel;

        private string databaseName;

        /// <summary>
        /// Each command is created on the first read of its property and then reused from its
        /// field.
        /// </summary>
        private AsyncDelegateCommand startLoggingCommand;
        private AsyncDelegateCommand stopLoggingCommand;

        private AsyncDelegateCommand editStepsCommand;

        private AsyncDelegateCommand editSettingsCommand;
        private AsyncDelegateCommand editDataSourcesCommand;
        private RelayCommand generateWaypointsCommand;

        // ============================================================
        // Constructor
        // ============================================================
        public UsblCalibrationControlViewModel(UsblCalibrationControl control, IWaypointService waypointService)
        {
            DisplayName = "USBL Calibration Logger";

            this.waypointService = waypointService;
            this.control = control;

            // Reset first, so the sensor status child below is built from the observer as it
            // stands after the reset.
            control.ResetDataObserver();

            SensorStatusViewModel = new SensorStatusViewModel(control.DataObserver);

            Steps = new BindableCollection<StationDataMonitoringViewModel>();
            // Steps follow the calibration's station list order. Selecting the first goes through
            // the SelectedStep setter and starts its epoch load; with no stations the selection is
            // null and StationViewModel stays unset.
            Steps.AddRange(control.UsblCalibration.StationDataList.Select(s => new StationDataMonitoringViewModel(s, control)));
            SelectedStep = Steps.FirstOrDefault();
        }

        // ============================================================
        // ACTIVATION
        // ============================================================
        protected override void OnActivate()
        {
            base.OnActivate();

            // Subscribed on each activation and removed on each deactivation, so repeated
            // activations don't stack handlers.
            control.LoggingStateChanged += OnLoggingStateChanged;
            StartPeriodic();
        }

        // ============================================================
        // DEACTIVATION
        // ============================================================

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            control.LoggingStateChanged -= OnLoggingStateChanged;

            // Only a close stops the timers and empties the steps; a plain deactivation keeps
            // them, so reactivating resumes without rebuilding.
            if (close)
            {
                StopPeriodic();
                SensorStatusViewModel.StopPeriodic();

                // Going through the setter also sets StationViewModel to null, which deactivates
                // the current station view.
                SelectedStep = null;

                Steps.Clear();
            }
        }

        // ============================================================
        // UPDATE
        // ============================================================
        public override void Update()
        {
            // Enumerating a copy keeps the loop valid if Steps is changed while it runs.
            foreach (var step in Steps.ToArray())
                step.Update();

            // The brush and message are read from the control and can change without an event, so
            // they are re-raised on every tick.
            NotifyOfPropertyChange(nameof(LoggingBrush));
            NotifyOfPropertyChange(nameof(LoggingMessage));
        }

        private void OnLoggingStateChanged(object sender, EventArgs e)
        {
            // Refresh raises change notification for every bound property, so IsRunningStep and
            // the logging indicator follow the control's new state.
            Refresh();
        }

        // ============================================================
        // CONTROL PROPERTY
        // ============================================================
        public UsblCalibrationControl Control => control;

        // ============================================================
        // SENSOR STATUS
        // ============================================================
        public SensorStatusViewModel SensorStatusViewModel
        {
            get => sensorStatusViewModel;
            set
            {
                // The old child is closed and its timer stopped before replacement, so only the
                // current sensor status keeps polling.
                if (sensorStatusViewModel != null)
                {
                    sensorStatusViewModel.TryDeactivate(true);
                    sensorStatusViewModel.StopPeriodic();
                }

                sensorStatusViewModel = value;

                if (sensorStatusViewModel != null)
                {
                    sensorStatusViewModel.RunContinuous();
                    sensorStatusViewModel.TryActivate();
                }

                NotifyOfPropertyChange(nameof(SensorStatusViewModel));
            }
        }

        // ============================================================
        // STEPS
        // ============================================================
        public BindableCollection<StationDataMonitoringViewModel> Steps { get; set; }

        public bool HasAutoStop => control.ControlConfig.AutoStop;

        // ============================================================
        // SELECTED STEP
        // ============================================================
        public StationDataMonitoringViewModel SelectedStep
        {
            get => selectedStep;
            set
            {
                // Reassigning the same step loads nothing again but still raises the change
                // notification.
                if (selectedStep != value)
                {
                    selectedStep = value;

                    if (selectedStep != null)
                        InitialLoadingOfStation(selectedStep.Station, control.UsblCalibration);
                    else
                        StationViewModel = null;
                }

                NotifyOfPropertyChange(nameof(SelectedStep));
            }
        }

        /// <summary>
        /// Replaces one station's epochs with freshly loaded ones. A progress window whose cancel
        /// command cancels the token is shown, the gate is awaited, the station's current epochs
        /// (matched by config Id) are removed, and the calibration loads with InitialLoading.
        /// Whether the load succeeds or fails, the station view is rebuilt only if that station is
        /// still selected. Example: select A, then quickly B; B's load waits on the gate, and when
        /// A's load finishes it sees selectedStep is B and leaves the view alone.
        /// </summary>
        private async Task InitialLoadingOfStation(StationData station, UsblCalibration cal)
        {
            const string progressMessage = "Updating Epochs";
            using (var cancelSource = new CancellationTokenSource())
            {
                var cancelToken = cancelSource.Token;
                var passengerCommand = new CancelCommand(cancelSource);
                var progressVM = new ProgressDialogViewModel(cancelToken, passengerCommand) { DisplayName = progressMessage };
                var windowMgr = IoC.Get<IWindowManager>();
                // Invoke runs synchronously, so the progress window is open before the wait on the
                // gate begins.
                Application.Current.Dispatcher.Invoke(() => windowMgr.ShowWindow(progressVM, null, new Dictionary<string, object> { { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize } }));

                await stationLoadGate.WaitAsync();
                // Captured before removal so the failure path can put back exactly these epochs.
                var removed = control.UsblCalibration.Epochs.Where(s => s.Station?.Id == station.Config.Id).ToArray();
                try
                {
                    foreach (var s in removed)
                        control.UsblCalibration.Epochs.Remove(s);
                    await cal.LoadData(progressVM.Progress, cancelToken, station, LoadDataOptions.InitialLoading);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (selectedStep?.Station == station)
                            StationViewModel = new StationDataViewModel(station, control.UsblCalibration, true);
                    });
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                    // On failure or cancellation, any epochs the load already added for this
                    // station are dropped and the captured ones restored, leaving the station as
                    // it was before.
                    foreach (var s in control.UsblCalibration.Epochs.Where(s => s.Station?.Id == station.Config.Id).ToArray())
                        control.UsblCalibration.Epochs.Remove(s);
                    foreach (var s in removed)
                        control.UsblCalibration.Epochs.Add(s);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (selectedStep?.Station == station)
                            StationViewModel = new StationDataViewModel(station, control.UsblCalibration, true);
                        // Cancellation restores silently; any other error is also shown to the
                        // user.
                        if (!(e is OperationCanceledException))
                            Framework.MessageBox.Show("Loading epochs failed: " + e.Message, progressMessage);
                    });
                }
                finally
                {
                    // Released whatever the outcome, so the next queued station load can proceed;
                    // the progress window then gets a final message and is closed.
                    stationLoadGate.Release();
                    progressVM.Progress.Report("Epoch Update Complete");
                    progressVM.TryClose();
                }
            }
        }

        // ============================================================
        // RUNNING STATE
        // ============================================================
        public bool IsRunningStep => control.IsLoggingActive;

        public string LoggingMessage => control.LoggingMessage;
        public SolidColorBrush LoggingBrush => control.LoggingBrush;

        // ============================================================
        // MAP VIEW MODEL
        // ============================================================
        public StationDataViewModel StationViewModel
        {
            get => stationViewModel;
            set
            {
                // Only a different instance swaps children: the old one is closed before the new
                // one is activated.
                if (stationViewModel != value)
                {
                    stationViewModel?.TryDeactivate(true);
                    stationViewModel = value;
                    stationViewModel?.TryActivate();
                }

                NotifyOfPropertyChange(nameof(StationViewModel));
            }
        }

        // ============================================================
        // DATABASE NAME
        // ============================================================
        public string DatabaseName
        {
            get => databaseName;
            set
            {
                databaseName = value;
                NotifyOfPropertyChange(nameof(DatabaseName));
            }
        }

        // ============================================================
        // START LOGGING
        // ============================================================
        public ICommand StartLoggingCommand =>
            startLoggingCommand ??= new AsyncDelegateCommand(
                ()=>Run(),
                ()=> CanRun());

        /// <summary>
        /// Requires a selected step; CanRun, the command's can-execute check, demands one.
        /// </summary>
        private async Task Run()
        {
            var station = SelectedStep.Station;

            await control.StartLoggingSession(station);

            // Re-raised right after the control finishes, so the running flag, indicator and edit
            // commands update without waiting for the next tick.
            NotifyOfPropertyChange(nameof(IsRunningStep));
            NotifyOfPropertyChange(nameof(LoggingBrush));
            NotifyOfPropertyChange(nameof(LoggingMessage));
        }

        public bool CanRun() => SelectedStep != null && control.CanStartLogging(SelectedStep.Station);

        // ============================================================
        // STOP LOGGING
        // ============================================================
        public ICommand StopLoggingCommand =>
            stopLoggingCommand ??= new AsyncDelegateCommand(
                () => StopLogging(),
                () => CanStopLogging());

        private async Task StopLogging()
        {
            // The stop is passed as user-requested; afterwards the same three properties are
            // re-raised as in Run.
            await control.StopLoggingSession(StopLoggingMethod.UserExplicit);
            NotifyOfPropertyChange(nameof(IsRunningStep));
            NotifyOfPropertyChange(nameof(LoggingBrush));
            NotifyOfPropertyChange(nameof(LoggingMessage));
        }
       
        private bool CanStopLogging() => control.CanStopLogging();

        // ============================================================
        // EDIT STEPS
        // ============================================================

        public ICommand EditStepsCommand =>
            editStepsCommand ??= new AsyncDelegateCommand(
                () => EditSteps(),
                () => CanEditSteps());

        /// <summary>
        /// Shows a two-page wizard: beacon planning on the calibration config, then control
        /// settings on the control config. Only when the dialog returns true are the pages saved,
        /// the config pushed to the control, the calibration saved and the step list rebuilt.
        /// HasAutoStop is re-raised because AutoStop lives in the control config the wizard edits.
        /// </summary>
        private async Task EditSteps()
        {
            var wizard = IoC.Get<WizardWindow>();
            wizard.DisplayName = "Edit Calibration Settings";

            var planBeaconsVM = new PlanBeaconsViewModel(control.UsblCalibration.Config,control.AvailableBeacons.ToList());

            var config = control.ControlConfig;

            var controlVM = new PlanUsblCalWizardScreenViewModel(config)
            {
                Parent = wizard
            };

            // Ties this screen's activation and deactivation to the wizard window's.
            controlVM.ActivateWith(wizard);
            controlVM.DeactivateWith(wizard);

            var pages = new System.Collections.Generic.List<WizardScreen> { planBeaconsVM, controlVM };

            wizard.AddPages(pages);

            var result = DialogHelper.ShowDialog(wizard, null, new Dictionary<string, object>
            {
                { "Owner", Application.Current.MainWindow },
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.CanResize },
                { "SizeToContent", SizeToContent.WidthAndHeight }
            });

            if (result == true)
            {
                // Pages write back their edits only after the dialog returns true.
                foreach (var p in wizard.Pages)
                    p.Save();

                control.UpdateConfig(config);

                await control.UsblCalibration.SaveAsync();

                // Rebuilt from the saved station list so added or removed stations appear.
                Steps.Clear();
                Steps.AddRange(control.UsblCalibration.StationDataList.Select(s => new StationDataMonitoringViewModel(s, control)));
                NotifyOfPropertyChange(nameof(HasAutoStop));
            }
        }


        public bool CanEditSteps() => !IsRunningStep;

        // ==========================================================================
        // EDIT SETTINGS
        // ==========================================================================

        public ICommand EditSettingsCommand =>
            editSettingsCommand ??= new AsyncDelegateCommand(
                () => EditSettingsAsync(),
                () => CanEditSettings());

        private async Task EditSettingsAsync()
        {
            // A copy is edited, so a dialog that doesn't return true discards the changes; only
            // then is the copy applied through UpdateConfig.
            var updatedConfig = new UsblCalControlConfig(control.ControlConfig);

            if (DialogHelper.ShowDialog(new UsblCalControlSettingsViewModel(updatedConfig, control.UsblCalibration.Config), null, null) == true)
            {
                control.UpdateConfig(updatedConfig);
                await control.UsblCalibration.SaveAsync();

                Steps.Clear();
                Steps.AddRange(control.UsblCalibration.StationDataList.Select(s => new StationDataMonitoringViewModel(s, control)));
            }
        }

        public bool CanEditSettings() => !IsRunningStep;

        // ============================================================
        // EDIT DATA SOURCES
        // ============================================================
        public ICommand EditDataSourcesCommand =>
            editDataSourcesCommand ??= new AsyncDelegateCommand(
                () => EditDataSources(),
                () => CanEditDataSources());

        private async Task EditDataSources()
        {
            // The editor receives the control's own config, not a copy; SaveChanges runs only
            // after the dialog returns true.
            var cfg = control.ControlConfig;

            var availableDataSources = control.AvailableData;

            var editor = new EditCalibrationDataSourcesViewModel(cfg, availableDataSources, DialogButtons.OkCancel);

            if (DialogHelper.ShowDialog(editor, null, new Dictionary<string, object>
            {
                { "Owner", Application.Current.MainWindow },
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.CanResize },
                { "SizeToContent", SizeToContent.WidthAndHeight }
            }) == true)
            {
                editor.SaveChanges();
                // Once the sources change, the data observer is reset and, at the end, a new
                // sensor status child is built on it; the setter stops the old one.
                control.NotifyChanged();
                control.ResetDataObserver();

                control.UpdateConfig(cfg);
                await control.UsblCalibration.SaveAsync();

                SensorStatusViewModel = new SensorStatusViewModel(control.DataObserver);
            }
        }

        public bool CanEditDataSources()
        {
            // Changing data sources needs supervisor rights and no logging in progress.
            return Security.IsSupervisor && !IsRunningStep;
        }

        public ICommand GenerateWaypointsCommand =>
            generateWaypointsCommand ?? (generateWaypointsCommand = new RelayCommand(param => GenerateWaypoints(), param => CanGenerateWaypoints()));

        private void GenerateWaypoints()
        {
            // The dialog's result is not used, and the command is always enabled because
            // CanGenerateWaypoints returns true.
            DialogHelper.ShowDialog(new GenerateWaypointsLocationViewModel(control, waypointService), null, new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });
        }

        public bool CanGenerateWaypoints()
        {
            return true;
        }
    }
}
