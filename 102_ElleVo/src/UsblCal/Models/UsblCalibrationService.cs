/*
 * Keeps the project's USBL calibrations in two lists: finalized calibrations and controls for
 * active ones, each calibration in its own on-demand database. LoadAsync fills the lists from
 * every database without raising events, and OnLoaded must follow to load each entry. The Add and
 * Remove methods raise the matching event and then ConfigChanged. Creation makes a database per
 * calibration. Finalizing moves a calibration from the control list to the calibration list, while
 * discarding marks it deleted. Unload disposes and clears both lists.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Events;
using ElleVo.Configuration.License;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.Framework;
using ElleVo.UsblCal.DataAbstractionLayer;
using ElleVo.UsblCal.Reports;
using ElleVo.UsblCal.Reports.ViewModels;
using ElleVo.UsblCal.ViewModels;

namespace ElleVo.UsblCal.Models
{
    /// <summary>
    /// The USBL calibrations of the project: each one lives in its own on-demand database. A
    /// calibration that is not finalized is an active one and is held as a
    /// <see cref="UsblCalibrationControl"/> that logs data into its database; a finalized one is a
    /// plain <see cref="UsblCalibration"/>. The remote control (RemoteUsblCalServerImpl) serves the
    /// same instance.
    /// </summary>
    public class UsblCalibrationService : IUsblCalibrationService
    {
        /// <summary>
        /// May be null; IsFeatureLicensed then reads false.
        /// </summary>
        private readonly IAppConfiguration appConfig;
        /// <summary>
        /// The UsblCalibrations property hands out this list itself, so changes made through it
        /// raise no events.
        /// </summary>
        private readonly List<UsblCalibration> usblCalibrations = new List<UsblCalibration>();
        /// <summary>
        /// Exposed directly by UsblCalibrationControls in the same way, with no events on outside
        /// changes.
        /// </summary>
        private readonly List<UsblCalibrationControl> usblCalibrationControls = new List<UsblCalibrationControl>();

        public UsblCalibrationService(IOnDemandDatabaseService databaseService, IAppConfiguration appConfig)
        {
            DatabaseService = databaseService;
            this.appConfig = appConfig;
        }

        public IOnDemandDatabaseService DatabaseService { get; }

        public IList<UsblCalibration> UsblCalibrations => usblCalibrations;

        public IList<UsblCalibrationControl> UsblCalibrationControls => usblCalibrationControls;

        public event EventHandler<EventArgs<UsblCalibration>> UsblCalibrationAdded;

        public event EventHandler<EventArgs<UsblCalibration>> UsblCalibrationRemoved;

        public event EventHandler<EventArgs<UsblCalibrationControl>> UsblCalibrationControlAdded;

        public event EventHandler<EventArgs<UsblCalibrationControl>> UsblCalibrationControlRemoved;

        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// False when no configuration was handed over.
        /// </summary>
        public bool IsFeatureLicensed => appConfig?.AppFeatures.HasUsblCalibration ?? false;

        /// <summary>
        /// Adding calibrations is allowed exactly when the feature is licensed, and for no other
        /// reason.
        /// </summary>
        public bool CanAddCalibration() => IsFeatureLicensed;

        #region Add / remove

        public void Add(UsblCalibration usblCalibration)
        {
            // A calibration already listed is ignored, and no event or ConfigChanged is raised for
            // it.
            if (usblCalibrations.Contains(usblCalibration))
            {
                return;
            }
            usblCalibrations.Add(usblCalibration);
            UsblCalibrationAdded?.Invoke(this, new EventArgs<UsblCalibration>(usblCalibration));
            NotifyConfigChanged();
        }

        /// <summary>
        /// The calibration is marked deleted and its mark saved, so a later load leaves it out; its
        /// database stays.
        /// </summary>
        public void Remove(UsblCalibration usblCalibration)
        {
            if (!usblCalibrations.Remove(usblCalibration))
            {
                return;
            }
            usblCalibration.Config.IsDeleted = true;
            // The save is started but not awaited, so the events below are raised without waiting
            // for it to finish.
            usblCalibration.SaveAsync();
            UsblCalibrationRemoved?.Invoke(this, new EventArgs<UsblCalibration>(usblCalibration));
            NotifyConfigChanged();
        }

        /// <summary>
        /// There is no duplicate check here: adding the same control twice lists it twice and
        /// raises both events twice.
        /// </summary>
        public void Add(UsblCalibrationControl control)
        {
            usblCalibrationControls.Add(control);
            UsblCalibrationControlAdded?.Invoke(this, new EventArgs<UsblCalibrationControl>(control));
            NotifyConfigChanged();
        }

        /// <summary>
        /// The control is not disposed here. FinalizeCalibrationAsync and DiscardCalibrationAsync
        /// dispose it after removing it.
        /// </summary>
        public void Remove(UsblCalibrationControl control)
        {
            if (!usblCalibrationControls.Remove(control))
            {
                return;
            }
            UsblCalibrationControlRemoved?.Invoke(this, new EventArgs<UsblCalibrationControl>(control));
            NotifyConfigChanged();
        }

        private void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Loading

        public void Load()
        {
            // Blocks until loading ends; exceptions arrive wrapped in an AggregateException.
            LoadAsync().Wait();
        }

        /// <summary>
        /// Reads the calibration of every on-demand database: a finalized one becomes a
        /// calibration, any other an active calibration control. Calibrations marked deleted are
        /// left out; a database that cannot be read is traced and skipped.
        /// </summary>
        public async Task LoadAsync()
        {
            // Without a database service nothing is loaded and both lists stay as they are.
            if (DatabaseService == null)
            {
                return;
            }
            foreach (var database in await DatabaseService.GetOnDemandDatabasesAsync())
            {
                // The try wraps each database separately, so one unreadable database does not stop
                // the others. Calibrations it added before failing stay in the lists.
                try
                {
                    using (var context = DataArchiveContext.Create(DatabaseService.ConnectionProvider, database.DatabaseName))
                    {
                        // The includes bring each calibration's stations with their sessions, its
                        // reference systems and its beacons into the single query, for FromDb to
                        // read.
                        var cals = await context.UsblCalibrations
                            .Include(s => s.Stations.Select(t => t.Sessions))
                            .Include(s => s.ReferenceSystems)
                            .Include(s => s.Beacons)
                            .ToListAsync();
                        foreach (var calDb in cals)
                        {
                            var config = calDb.FromDb();
                            if (config.IsDeleted)
                            {
                                continue;
                            }
                            // Each calibration is bound to the database it was read from, through
                            // that database's id.
                            var cal = new LocalUsblCalFactory(DatabaseService, database.Id).Create(config);
                            if (config.IsFinalized)
                            {
                                usblCalibrations.Add(cal);
                            }
                            else
                            {
                                // Active calibrations are given a fresh default control config,
                                // because control settings are not read from the database here.
                                usblCalibrationControls.Add(CreateLocalControl(new UsblCalControlConfig(), cal, database.Id));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Failed to load the USBL calibrations of {database.DatabaseName}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Call after LoadAsync: finalized calibrations load first, then each control runs its own
        /// OnLoaded.
        /// </summary>
        public void OnLoaded()
        {
            foreach (var cal in usblCalibrations)
            {
                cal.Load();
            }
            foreach (var control in usblCalibrationControls)
            {
                control.OnLoaded();
            }
        }

        public void Unload()
        {
            // Iterates over copies before clearing. No removal events are raised, unlike Remove.
            foreach (var control in usblCalibrationControls.ToArray())
            {
                control.Dispose();
            }
            usblCalibrationControls.Clear();
            foreach (var cal in usblCalibrations.ToArray())
            {
                cal.Dispose();
            }
            usblCalibrations.Clear();
        }

        public async Task SaveChangesAsync()
        {
            // Saves run one after another, and the first exception stops the remaining saves.
            foreach (var cal in usblCalibrations.ToArray())
            {
                await cal.SaveAsync();
            }
            foreach (var control in usblCalibrationControls.ToArray())
            {
                await control.UsblCalibration.SaveAsync();
            }
        }

        #endregion

        #region Creation

        /// <summary>
        /// A new calibration gets a new on-demand database, named from its own name.
        /// </summary>
        public async Task<UsblCalibration> CreateAsync(UsblCalProcessingConfig config)
        {
            // The database is named after config.Name. The calibration is saved but not added to
            // either list; adding it is left to the caller.
            var database = await DbCalibration.CreateDatabaseAsync(DatabaseService, config.Name, "USBL Database");
            var cal = new LocalUsblCalFactory(DatabaseService, database.Id).Create(config);
            await cal.SaveAsync();
            return cal;
        }

        public async Task<UsblCalibration> CreateAsync(XElement element)
        {
            var config = new UsblCalProcessingConfig();
            // The config is filled from the XML and then takes the same path as the other
            // overload.
            config.FromXElement(element);
            return await CreateAsync(config);
        }

        /// <summary>
        /// Builds the calibration stored in the given database and adds it.
        /// </summary>
        public Task<UsblCalibration> LoadAsync(int databaseId, UsblCalProcessingConfig config)
        {
            // All work is synchronous and the result is returned as a completed task. No database
            // is created; Add ignores a calibration already listed.
            var cal = new LocalUsblCalFactory(DatabaseService, databaseId).Create(config);
            Add(cal);
            return Task.FromResult(cal);
        }

        /// <summary>
        /// Creates the database and the calibration of a new active calibration, and the control
        /// that logs into it; the control is added.
        /// </summary>
        public async Task<UsblCalibrationControl> CreateCalibrationControlAsync(UsblCalControlConfig controlConfig, UsblCalProcessingConfig processingConfig)
        {
            // Forcing the flag, on the caller's config object, means a later LoadAsync turns this
            // calibration into a control rather than a finalized calibration.
            processingConfig.IsFinalized = false;
            var cal = await CreateAsync(processingConfig);
            // The control logs into the database that CreateAsync just made.
            var control = CreateLocalControl(controlConfig, cal, cal.DatabaseId);
            Add(control);
            return control;
        }

        private UsblCalibrationControl CreateLocalControl(UsblCalControlConfig controlConfig, UsblCalibration cal, int databaseId)
        {
            // One observer factory is shared by the data provider and the control.
            var observerFactory = new LocalDataObserverFactory();
            var provider = new LocalCalibrationControlDataProvider(controlConfig, cal, cal, observerFactory, databaseId, DatabaseService);
            return new UsblCalibrationControl(controlConfig, provider, cal, observerFactory, AvailableDataProvider.CreateLocal());
        }

        /// <summary>
        /// The same pages as the remote creation: name, beacons, plan, then data sources.
        /// </summary>
        public async Task AddLocalCalibrationWizardAsync(CancellationToken token, IProgress<string> progress)
        {
            progress.Report("Querying available data");
            var availableData = AvailableUsblCalData.CreateLocal();
            var controlConfig = new UsblCalControlConfig();
            var processingConfig = new UsblCalProcessingConfig();
            WizardWindow w = IoC.Get<WizardWindow>();
            w.DisplayName = "Add USBL Cal";

            var vmName = new UsblCalNamePageViewModel(processingConfig) { Parent = w };
            var vmPlan = new PlanUsblCalWizardScreenViewModel(controlConfig) { Parent = w };
            var vmDataSources = new EditCalibrationDataSourcesWizardScreenViewModel(controlConfig, availableData) { Parent = w };
            // These three pages activate and deactivate together with the wizard window; the
            // beacon page is not tied in this way.
            foreach (var page in new Screen[] { vmName, vmPlan, vmDataSources })
            {
                page.ActivateWith(w);
                page.DeactivateWith(w);
            }
            var pages = new List<IWizardScreen>
            {
                vmName,
                new PlanBeaconsViewModel(processingConfig, availableData.BeaconCodes),
                vmPlan,
                vmDataSources
            };
            w.AddPages(pages);
            progress.Report("Available data received, waiting for user input");
            // A null dialog result counts as cancel, and nothing is created.
            if (DialogHelper.ShowDialog(w, settings: new Dictionary<string, object>
                {
                    { "Owner", Application.Current.MainWindow },
                    { "ShowInTaskbar", false },
                    { "ResizeMode", ResizeMode.CanResize },
                    { "SizeToContent", SizeToContent.WidthAndHeight },
                }) ?? false)
            {
                // Each page writes its values into the two configs before the calibration is
                // created from them.
                foreach (var page in w.Pages)
                {
                    page.Save();
                }
                // Cancellation is checked only here, after the dialog closes and before the
                // database is created.
                token.ThrowIfCancellationRequested();
                progress.Report("Creating calibration database");
                await CreateCalibrationControlAsync(controlConfig, processingConfig);
            }
        }

        #endregion

        #region Finalize / discard

        /// <summary>
        /// Stops any logging, marks the calibration finalized and saves it; the control goes and
        /// the calibration stays as a finalized one.
        /// </summary>
        public async Task FinalizeCalibrationAsync(UsblCalibrationControl calibrationControl)
        {
            // Logging is stopped only when the control allows it; otherwise finalizing goes ahead
            // without a stop.
            if (calibrationControl.CanStopLogging())
            {
                await calibrationControl.StopLoggingSession(PositionAverage.Models.StopLoggingMethod.UserExplicit);
            }
            var cal = calibrationControl.UsblCalibration;
            cal.Config.IsFinalized = true;
            // The flag is saved before the lists change, so a later load treats this calibration
            // as finalized.
            await cal.SaveAsync();
            // Removal raises UsblCalibrationControlRemoved, the control is then disposed, and Add
            // raises UsblCalibrationAdded for the same calibration.
            Remove(calibrationControl);
            calibrationControl.Dispose();
            Add(cal);
        }

        /// <summary>
        /// Stops any logging and drops the control; the calibration is marked deleted.
        /// </summary>
        public async Task DiscardCalibrationAsync(UsblCalibrationControl calibrationControl)
        {
            if (calibrationControl.CanStopLogging())
            {
                await calibrationControl.StopLoggingSession(PositionAverage.Models.StopLoggingMethod.UserExplicit);
            }
            var cal = calibrationControl.UsblCalibration;
            // The database stays. The saved flag makes LoadAsync skip this calibration, and it is
            // not added to the finalized list.
            cal.Config.IsDeleted = true;
            await cal.SaveAsync();
            Remove(calibrationControl);
            calibrationControl.Dispose();
        }

        #endregion

        /// <summary>
        /// Edits the report configuration that the program exports.
        /// </summary>
        public void ConfigureReportOptions()
        {
            // The dialog opens only when the registered configuration is a ReportConfiguration;
            // otherwise nothing happens.
            if (IoC.Get<IUsblCalReportConfiguration>() is ReportConfiguration configuration)
            {
                DialogHelper.ShowDialog(new ReportConfigurationViewModel(configuration));
            }
        }
    }
}
