/*
 * Hosts the USBL calibration editor: a save/cancel conductor that holds four child tabs over one
 * shared UsblCalibration, plus commands that run work on that calibration. Most commands finish by
 * calling RevertChanges, which drops unsaved edits in the active tab. Save, revert and change
 * checks are all handed to whichever tab is active. Load and unload are enabled in turn by
 * IsDataLoaded, and Calibrate needs a selected beacon.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Reports;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.Reports;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElleVo.UsblCal.ViewModels
{
    public class EditUsblCalDataViewModel : AsyncSaveableScreenConductor
    {
        /// <summary>
        /// The one calibration model shared by the child tabs, every dialog and every command; it
        /// is set once in the constructor and never replaced.
        /// </summary>
        private readonly UsblCalibration usblCalibration;
        /// <summary>
        /// Each command field is created on the first read of its property and then reused, so
        /// bindings always receive the same instance.
        /// </summary>
        private AsyncDelegateCommand editSettingsCommand;
        private AsyncDelegateCommand stationsCommand;
        private AsyncDelegateCommand resetCommand;
        private AsyncDelegateCommand updateCommand;
        private AsyncDelegateCommand boxinCommand;
        private AsyncDelegateCommand calibrateCommand;
        private AsyncDelegateCommand loadDataCommand;
        private RelayCommand unloadDataCommand;
        private AsyncDelegateCommand reportCommand;


        /// <summary>
        /// Tabs appear in the order they are added below. Every child gets SaveOnDeactivate, while
        /// HasChanges, SaveChangesAsync and RevertChanges in this class consult only ActiveItem.
        /// </summary>
        public EditUsblCalDataViewModel(UsblCalibration usblCalibration): base(DialogButtons.SaveCancel)
        {
            this.usblCalibration = usblCalibration;

            Items.Add(new EpochRangesViewModel(usblCalibration.Epochs, usblCalibration) { SaveOnDeactivate = true });
            Items.Add(new ParametersViewModel(usblCalibration) { SaveOnDeactivate = true });
            Items.Add(new UsblCalOffsetsViewModel(usblCalibration) { SaveOnDeactivate = true });
            Items.Add(new BeaconsViewModel(usblCalibration) { SaveOnDeactivate = true });
        }

        /// <summary>
        /// Only reads IsDataLoaded and discards the value, so any effect comes from that property's
        /// getter.
        /// </summary>
        public void Load()
        {
            _ = usblCalibration.IsDataLoaded;
        }

        /// <summary>
        /// Shows a non-modal progress window, then awaits the initial load with the window's
        /// progress reporter and a token that the window's cancel command can trip. Failures are
        /// written to trace and not rethrown, so the returned task always completes normally.
        /// </summary>
        public async Task LoadDataAsync()
        {
            // The using block ends after the finally block, so the token source outlives both the
            // load and the progress window.
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                var token = cancellationTokenSource.Token;
                var cancelCommand = new CancelCommand(cancellationTokenSource);
                var progressVM = new ProgressDialogViewModel(token, cancelCommand)
                {
                    DisplayName = "Load Data"
                };

                try
                {
                    var windowMgr = IoC.Get<IWindowManager>();
                    // The window has to be created on the UI thread; InvokeIfRequired marshals the
                    // call there when this code runs on another thread.
                    Application.Current.Dispatcher.InvokeIfRequired(() =>
                    {
                        windowMgr.ShowWindow(progressVM, settings: new System.Collections.Generic.Dictionary<string, dynamic>
                        {
                            { "ShowInTaskbar", false  },
                            {"ResizeMode",  ResizeMode.NoResize}
                        });
                    });

                    await usblCalibration.LoadData(progressVM.Progress, token, null, LoadDataOptions.InitialLoading);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Failed to load Usbl cal data" + e.Message);
                }
                finally
                {
                    // Runs after success, failure and cancellation alike, so the progress window
                    // is closed in every case.
                    progressVM.Progress.Report("Load Data Complete");
                    progressVM.TryClose();
                }
            }
        }

        #region Commands

        public ICommand EditSettingsCommand
        {
            get
            {
                if (editSettingsCommand == null)
                {
                    editSettingsCommand = new AsyncDelegateCommand(() => EditSettings(), () => CanEditSettings());
                }

                return editSettingsCommand;
            }
        }

        /// <summary>
        /// Shows a modal dialog. Only a true result saves the calibration, so Cancel or closing the
        /// window leaves it unsaved. RevertChanges then runs in every case and drops pending edits
        /// in the active tab.
        /// </summary>
        private async Task EditSettings()
        {
            var dlg = new UsblCalSettingsViewModel(usblCalibration, DialogButtons.OkCancelApply);
            var result = DialogHelper.ShowDialog(dlg);
            if (result == true)
            {
                await usblCalibration.SaveAsync();
            }
            RevertChanges();
        }

        /// <summary>
        /// Always enabled, like the Stations, Reset, Update, Boxin and Report predicates.
        /// </summary>
        public bool CanEditSettings()
        {
            return true;
        }

        public ICommand StationsCommand
        {
            get
            {
                if (stationsCommand == null)
                {
                    stationsCommand = new AsyncDelegateCommand(() => Stations(), () => CanStations());
                }

                return stationsCommand;
            }
        }

        /// <summary>
        /// Unlike EditSettings, this saves through the dialog's own SaveChangesAsync, not through
        /// usblCalibration.SaveAsync.
        /// </summary>
        private async Task Stations()
        {
            var dlg = new StationsViewModel(usblCalibration, DialogButtons.OkCancelApply);
            var result = DialogHelper.ShowDialog(dlg);
            if (result == true)
            {
                await dlg.SaveChangesAsync();
            }
            RevertChanges();
        }

        public bool CanStations()
        {
            return true;
        }

        public ICommand ResetCommand
        {
            get
            {
                if (resetCommand == null)
                {
                    resetCommand = new AsyncDelegateCommand(() => Reset(), () => CanReset());
                }

                return resetCommand;
            }
        }

        /// <summary>
        /// Replaces the results with a fresh, empty UsblCalProcessingResults before the epochs are
        /// rebuilt. Update below does the same rebuild but does not clear the results.
        /// </summary>
        private async Task Reset()
        {
            UsblCalProcessingResults results = new UsblCalProcessingResults();
            usblCalibration.UpdateResults(results);
            await usblCalibration.UpdateEpochs(true);
            // Raised only after the awaited epoch update, so anything listening to the calibration
            // sees the rebuilt epochs.
            usblCalibration.NotifyChanged();
            RevertChanges();
        }

        public bool CanReset()
        {
            return true;
        }

        public ICommand UpdateCommand
        {
            get
            {
                if (updateCommand == null)
                {
                    updateCommand = new AsyncDelegateCommand(() => Update(), () => CanUpdate());
                }

                return updateCommand;
            }
        }

        private async Task Update()
        {
            await usblCalibration.UpdateEpochs(true);
            usblCalibration.NotifyChanged();
            RevertChanges();
        }

        public bool CanUpdate()
        {
            return true;
        }

        public ICommand BoxinCommand
        {
            get
            {
                if (boxinCommand == null)
                {
                    boxinCommand = new AsyncDelegateCommand(() => Boxin(), () => CanBoxin());
                }

                return boxinCommand;
            }
        }

        /// <summary>
        /// Runs a one-page wizard for the box-in setup. If the wizard is accepted, each page saves
        /// into the calibration before CalculateBoxin runs, and a result dialog flagged as box-in
        /// is shown. Any exception ends the command without showing anything.
        /// </summary>
        private async Task Boxin()
        {
            try
            {
                WizardWindow wizard = IoC.Get<WizardWindow>();
                wizard.DisplayName = "Boxin Setup";

                wizard.AddPages(new BoxinSetupViewModel(usblCalibration));
                var result = DialogHelper.ShowDialog(wizard, settings: new System.Collections.Generic.Dictionary<string, dynamic>
                {
                    {"SizeToContent", SizeToContent.WidthAndHeight}
                });

                // Pages are saved only when the wizard was accepted, before the calculation runs.
                if (result != true)
                {
                    return;
                }

                foreach(var p in wizard.Pages)
                {
                    p.Save();
                }

                await usblCalibration.CalculateBoxin();
                RevertChanges();

                // show result dialog
                DialogHelper.ShowDialog(new CalibrationCompletedViewModel(usblCalibration) { Parent = this, IsBoxin = true });
            }
            catch 
            {

            }
        }

        public bool CanBoxin()
        {
            return true;
        }

        public ICommand CalibrateCommand
        {
            get
            {
                if (calibrateCommand == null)
                {
                    calibrateCommand = new AsyncDelegateCommand(() => Calibrate(), () => CanCalibrate());
                }

                return calibrateCommand;
            }
        }

        /// <summary>
        /// Each step is awaited before the next starts: clear results, box-in, chart setup before,
        /// calibration, epoch update, chart setup after. An exception from any step skips every
        /// step after it, including the result dialog.
        /// </summary>
        private async Task Calibrate()
        {
            UsblCalProcessingResults results = new UsblCalProcessingResults();
            usblCalibration.UpdateResults(results);
            await usblCalibration.CalculateBoxin();
            await usblCalibration.SetupBeforeCharts();

            await usblCalibration.Calibrate();
            await usblCalibration.UpdateEpochs(true);
            await usblCalibration.SetupAfterCharts();

            usblCalibration.NotifyChanged();
            RevertChanges();

            // show result dialog
            DialogHelper.ShowDialog(new CalibrationCompletedViewModel(usblCalibration) { Parent = this });
        }

        /// <summary>
        /// Enabled only while a beacon is selected; a null SelectedBeacon disables calibration.
        /// </summary>
        public bool CanCalibrate()
        {
            return usblCalibration.SelectedBeacon != null;
        }

        public ICommand LoadDataCommand
        {
            get
            {
                if (loadDataCommand == null)
                {
                    loadDataCommand = new AsyncDelegateCommand(() => LoadDataAsync(), () => CanLoadData());
                }

                return loadDataCommand;
            }
        }

        /// <summary>
        /// The load and unload predicates are exact opposites on IsDataLoaded, so exactly one of
        /// the two commands is enabled at a time.
        /// </summary>
        public bool CanLoadData()
        {
            return !usblCalibration.IsDataLoaded;
        }

        public ICommand UnloadDataCommand
        {
            get
            {
                if (unloadDataCommand == null)
                {
                    // A synchronous RelayCommand; the command parameter is ignored by both
                    // delegates.
                    unloadDataCommand = new RelayCommand(param => UnloadDataAsync(), param => CanUnloadData());
                }

                return unloadDataCommand;
            }
        }

        private void UnloadDataAsync()
        {
            usblCalibration.UnloadData();
        }

        public bool CanUnloadData()
        {
            return usblCalibration.IsDataLoaded;
        }

        public ICommand ReportCommand
        {
            get
            {
                if (reportCommand == null)
                {
                    reportCommand = new AsyncDelegateCommand(() => GenerateReportAsync(), () => CanReport());
                }

                return reportCommand;
            }
        }

        /// <summary>
        /// The configuration is resolved as IUsblCalReportConfiguration and cast with as to
        /// ReportConfiguration. If the cast fails, config is null and nothing is shown. Failures
        /// are written to trace and not rethrown.
        /// </summary>
        public async Task GenerateReportAsync()
        {
            try
            {
                var config = IoC.Get<IUsblCalReportConfiguration>() as ReportConfiguration;
                if (config != null)
                {
                    var report = await UsblCalReport.CreateAsync(usblCalibration, config);
                  
                    var reportViewerWindow = new ReportViewerWindow(report.Uri, report.DataSources);
                    // ShowDialog blocks until the viewer closes, so the report is disposed only
                    // after the user has finished with it.
                    reportViewerWindow.ShowDialog();

                    report.Dispose();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to create usbl calibration report view: " + e.Message);
            }
        }

        public bool CanReport()
        {
            return true;
        }

        #endregion Commands

        #region Override

        /// <summary>
        /// Only the active tab is checked, so edits in inactive tabs do not count. Returns false
        /// when ActiveItem is null or is not ISaveable.
        /// </summary>
        public override bool HasChanges()
        {
            var savepable = ActiveItem as ISaveable;
            if (savepable != null && savepable.HasChanges())
            {
                return true;
            }

            return false;
        }

        public override void SaveChanges()
        {
            // no action needed as handled by children
        }

        /// <summary>
        /// An IAsyncSaveable with pending changes saves asynchronously. In every other case, an
        /// ISaveable active item runs its synchronous SaveChanges. That includes an IAsyncSaveable
        /// with no changes, provided it also implements ISaveable.
        /// </summary>
        public override async Task SaveChangesAsync()
        {
            if (ActiveItem is IAsyncSaveable asyncSaveableScreen && asyncSaveableScreen.HasChanges())
            {
                await asyncSaveableScreen.SaveChangesAsync();
            }
            else if (ActiveItem is ISaveable saveableScreen)
            {
                saveableScreen.SaveChanges();
            }
        }

        /// <summary>
        /// Reverts only when the active tab reports changes. Most commands above call this as their
        /// last step.
        /// </summary>
        public override void RevertChanges()
        {
            if (ActiveItem is ISaveable saveableScreen && saveableScreen.HasChanges())
            {
                saveableScreen.RevertChanges();
            }
        }
        #endregion Override
    }
}
