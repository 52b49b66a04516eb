/*
 * A Caliburn.Micro screen that lists the registered archive and on-demand databases and lets the
 * user archive, restore, back up, detach and register them. Loading waits for the service to
 * finish initializing and then for its database manager; only then are both lists built and the
 * manager's update and switch events subscribed. Each list rebuild reads the registrations from
 * the manager and asks the server for each database's existence and size. The selection properties
 * drive every command's enabled state and the archive/restore button text. Backups run the
 * external sqlcmd tool, and register and unregister actions write straight to the project context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Sql;
using ElleVo.Common.Time;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Models;
using ElleVo.Framework;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace ElleVo.DataArchive.ViewModels
{
    /// <summary>
    /// Both lists hold ArchiveDatabaseViewModel rows, whether the underlying model is an
    /// ArchiveDatabase or an OnDemandDatabase.
    /// </summary>
    class DatabaseCollectionViewModel : Screen
    {
        private readonly IArchiveDatabaseService service;
        /// <summary>
        /// Null until the service reports initialization, so every member that touches it assumes
        /// SetManager has already run.
        /// </summary>
        private ArchiveDatabaseManager manager;
        private readonly IConnectionProvider connectionProvider;
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Null until the view first pushes a selection; every Can* predicate treats null as no
        /// selection.
        /// </summary>
        private IEnumerable<ArchiveDatabaseViewModel> selectedArchiveDatabases;
        private IEnumerable<ArchiveDatabaseViewModel> selectedOnDemandDatabases;
        /// <summary>
        /// Each command field is created on the first get of its property and reused afterwards.
        /// </summary>
        private AsyncDelegateCommand getDatabasesCommand;
        private AsyncDelegateCommand archiveRestoreCommand;
        /// <summary>
        /// False by default, so rows in the Archived state stay hidden until the user asks for
        /// them.
        /// </summary>
        private bool showArchived;
        private RelayCommand backupOnDemandCommand;
        private AsyncDelegateCommand detachOnDemandCommand;
        private RelayCommand backupArchiveCommand;
        private AsyncDelegateCommand detachArchiveCommand;
        private RelayCommand addArchiveCommand;
        private RelayCommand addOnDemandCommand;
        private RelayCommand modifyArgsCommand;
        private RelayCommand selectFolderCommand;


        public DatabaseCollectionViewModel(IArchiveDatabaseService service, IConnectionProvider connectionProvider)
        {
            // Both dependencies are required; the exceptions carry no parameter name.
            if (service == null) throw new ArgumentNullException();
            if (connectionProvider == null) throw new ArgumentNullException();
            this.service = service;
            this.connectionProvider = connectionProvider;
            // Dispatcher.CurrentDispatcher returns the dispatcher of the constructing thread,
            // creating one if that thread has none.
            dispatcher = Dispatcher.CurrentDispatcher;

            // The collections exist before any loading starts, so bindings see empty lists rather
            // than null while initialization is pending.
            ArchiveDatabases = new BindableCollection<ArchiveDatabaseViewModel>();
            OnDemandDatabases = new BindableCollection<ArchiveDatabaseViewModel>();

            // This is the first stage of a two-stage start: if the service is not ready, the
            // manager is fetched later in OnServiceInitializationComplete.
            if (service.Initialized)
            {
                SetManager(service.DatabaseManager);
            }
            else
            {
                service.InitializationComplete += OnServiceInitializationComplete;
            }
        }

        /// <summary>
        /// This is the second stage: it stores the manager, then either loads now or waits for the
        /// manager's own InitializationComplete event.
        /// </summary>
        private void SetManager(ArchiveDatabaseManager archiveDatabaseManager)
        {
            manager = archiveDatabaseManager;
            if (manager.Initialized)
            {
                // The load runs on the thread pool and is not awaited, so the constructor returns
                // at once; update events arriving before a row exists are ignored by
                // OnArchiveUpdated.
                Task.Run(() => UpdateDatabasesAsync());
                manager.ArchiveUpdated += OnArchiveUpdated;
                manager.ArchiveSwitched += OnArchiveSwitched;
            }
            else
            {
                manager.InitializationComplete += OnManagerInitializationComplete;
            }
        }

        private void OnServiceInitializationComplete(object sender, EventArgs e)
        {
            // The handler unsubscribes before doing anything else, so it acts at most once for
            // each subscription.
            service.InitializationComplete -= OnServiceInitializationComplete;
            SetManager(service.DatabaseManager);
        }

        private async void OnManagerInitializationComplete(object sender, EventArgs e)
        {
            // Here the list is awaited before the manager events are subscribed, so no update or
            // switch event is handled until the first load ends.
            manager.InitializationComplete -= OnManagerInitializationComplete;
            await UpdateDatabasesAsync();
            // and subscribe to new updates
            manager.ArchiveUpdated += OnArchiveUpdated;
            manager.ArchiveSwitched += OnArchiveSwitched;
        }

        public BindableCollection<ArchiveDatabaseViewModel> ArchiveDatabases { get; private set; }
        public IEnumerable<ArchiveDatabaseViewModel> ViewedArchiveDatabases
        {
            // With ShowArchived set this returns the collection itself; otherwise it returns a
            // lazy filter that is evaluated again on every enumeration, so it needs an explicit
            // change notification whenever rows or states change.
            get { return ShowArchived ? ArchiveDatabases : ArchiveDatabases.Where(s => s.Database.State != ArchiveDatabaseState.Archived); }
        }

        internal IEnumerable<ArchiveDatabaseViewModel> SelectedArchiveDatabases
        {
            get { return selectedArchiveDatabases; }
            set
            {
                selectedArchiveDatabases = value;
                // The button text is computed from the first selected row's state, so it is raised
                // together with the selection.
                NotifyOfPropertyChange("ArchiveRestoreButtonContent");
                NotifyOfPropertyChange("SelectedArchiveDatabases");
            }
        }

        public BindableCollection<ArchiveDatabaseViewModel> OnDemandDatabases { get; private set; }
        internal IEnumerable<ArchiveDatabaseViewModel> SelectedOnDemandDatabases
        {
            get { return selectedOnDemandDatabases; }
            set
            {
                selectedOnDemandDatabases = value;
                NotifyOfPropertyChange("SelectedOnDemandDatabases");
            }
        }

        /// <summary>
        /// Rebuilds both lists from scratch: the archive list first, then the on-demand list. A
        /// failure while handling one database does not stop the loop; that row is added with "--"
        /// placeholders and the exception message in the state column. Exceptions from the two
        /// manager list calls themselves are not caught here.
        /// </summary>
        private async Task UpdateDatabasesAsync()
        {
            ArchiveDatabases.Clear();
            var descriptions = await manager.GetArchiveDatabasesAsync();
            foreach (ArchiveDatabase database in descriptions)
            {
                // A stored connection string wins; when it is null, the provider builds one from
                // the database name.
                var connectionString = database.ConnectionString ?? connectionProvider.GetConnectionString(database.DatabaseName);
                try
                {
                    // Registered databases that are no longer on the server are still shown, with
                    // "unknown size" and no size query.
                    if (!manager.ServerManager.DatabaseExists(connectionString)) {
                        ArchiveDatabases.Add(new ArchiveDatabaseViewModel(database,
                                                                          connectionString,
                                                                          database.DatabaseName,
                                                                          database.Description,
                                                                          "unknown size",
                                                                          FormatDateTime(database.MinimumTimeUtc),
                                                                          FormatDateTime(database.MaximumTimeUtc),
                                                                          database.State.ToString()));
                        continue;
                    }

                    // A positive size is formatted as, for example, 250 becoming "250 MB"; zero or
                    // a negative value shows as an empty string.
                    var size = await manager.ServerManager.GetDatabaseSizeInMBAsync(connectionString);
                    ArchiveDatabases.Add(new ArchiveDatabaseViewModel(database,
                                                                      connectionString,
                                                                      database.DatabaseName,
                                                                      database.Description,
                                                                      size > 0 ? string.Format("{0} MB", size) : string.Empty,
                                                                      FormatDateTime(database.MinimumTimeUtc),
                                                                      FormatDateTime(database.MaximumTimeUtc),
                                                                      database.State.ToString()));

                }
                catch (Exception e)
                {
                    // The row is still added so the failure stays visible; the last constructor
                    // argument, normally the state text, carries the exception message.
                    ArchiveDatabases.Add(new ArchiveDatabaseViewModel(database,
                                                                      connectionString,
                                                                      database.DatabaseName,
                                                                      database.Description,
                                                                      "--",
                                                                      "--",
                                                                      "--",
                                                                      e.Message));
                }
            }
            // Only the filtered view needs this notification; the on-demand collection is bound
            // directly and raises its own collection changes.
            NotifyOfPropertyChange("ViewedArchiveDatabases");

            OnDemandDatabases.Clear();
            // Unlike the archive loop, there is no existence check here, so a missing on-demand
            // database goes straight to the size query, and any exception that query throws ends
            // up in the catch block.
            var onDemands = await manager.AllOnDemandDatabasesAsync();
            foreach (OnDemandDatabase database in onDemands)
            {
                var connectionString = database.ConnectionString ?? connectionProvider.GetConnectionString(database.DatabaseName);
                try
                {
                    var size = await manager.ServerManager.GetDatabaseSizeInMBAsync(connectionString);
                    OnDemandDatabases.Add(new ArchiveDatabaseViewModel(database,
                                                                       connectionString,
                                                                       database.DatabaseName,
                                                                       database.Description,
                                                                       size > 0 ? string.Format("{0} MB", size) : string.Empty,
                                                                       FormatDateTime(database.MinimumTimeUtc),
                                                                       FormatDateTime(database.MaximumTimeUtc),
                                                                       database.State.ToString()));

                }
                catch (Exception e)
                {
                    OnDemandDatabases.Add(new ArchiveDatabaseViewModel(database,
                                                                       connectionString,
                                                                       database.DatabaseName,
                                                                       database.Description,
                                                                       "--",
                                                                       "--",
                                                                       "--",
                                                                       e.Message));
                }
            }
        }

        /// <summary>
        /// Rows are matched by database name; an event for a name not in the list is dropped. Only
        /// the time range and the state text are refreshed, while the size and description keep
        /// their values.
        /// </summary>
        private void OnArchiveUpdated(object sender, ArchiveDatabase e)
        {
            var item = ArchiveDatabases.FirstOrDefault(d => d.DatabaseName == e.DatabaseName);
            if (item == null) return;

            item.UtcDataStartTime = FormatDateTime(e.MinimumTimeUtc);
            item.UtcDataEndTime = FormatDateTime(e.MaximumTimeUtc);
            item.State = e.State.ToString();

        }

        /// <summary>
        /// A switch event triggers a full reload of both lists, not a patch of one row.
        /// </summary>
        private async void OnArchiveSwitched(object sender, EventArgs e)
        {
            await UpdateDatabasesAsync();
        }

        /// <summary>
        /// The handlers are removed only when the screen closes; a plain deactivation keeps them.
        /// Removing InitializationComplete is harmless if the handler was never attached.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close && manager != null)
            {
                manager.InitializationComplete -= OnManagerInitializationComplete;
                manager.ArchiveUpdated -= OnArchiveUpdated;
                manager.ArchiveSwitched -= OnArchiveSwitched;
            }
            base.OnDeactivate(close);
        }

        private string FormatDateTime(DateTime dateTime)
        {
            // DateTime.MinValue and DateTime.MaxValue act as "no data" markers and show as "--";
            // AddArchive stores exactly these values for a database with no sessions.
            return dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue ? "--" : dateTime.ToDateTimeUserString();
        }


        /// <summary>
        /// Gets the GetDatabasesCommand.
        /// </summary>
        public ICommand GetDatabasesCommand
        {
            get
            {
                // The can-execute predicate always returns true, so the refresh button is never
                // disabled.
                return getDatabasesCommand ?? (getDatabasesCommand = new AsyncDelegateCommand(async () => await GetDatabases(), () => CanGetDatabases()));
            }
        }

        async Task GetDatabases()
        {
            try
            {
                // A failed refresh is only written to the trace output; the user sees no message.
                await UpdateDatabasesAsync();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        public bool CanGetDatabases()
        {
            return true;
        }

        /// <summary>
        /// Gets the ArchiveRestoreCommand.
        /// </summary>
        public ICommand ArchiveRestoreCommand
        {
            get
            {
                return archiveRestoreCommand ?? (archiveRestoreCommand = new AsyncDelegateCommand(async () => await ArchiveRestore(), () => CanArchiveRestore()));
            }
        }

        /// <summary>
        /// Picks the action from the first selected row's state and applies it to the whole
        /// selection: Finalized leads to ArchiveDatabasesAsync, Archived leads to
        /// FinalizeDatabasesAsync. Any other state does nothing but still triggers the
        /// notifications and the reload below.
        /// </summary>
        private async Task ArchiveRestore()
        {
            try
            {
                // First() relies on CanArchiveRestore, which has already required a non-empty
                // selection.
                var a = SelectedArchiveDatabases.First().Database as ArchiveDatabase;
                if (a.State == ArchiveDatabaseState.Finalized)
                {
                    // More than one selected row picks the plural wording of the confirmation.
                    var result = SelectedArchiveDatabases.Count() > 1 ? 
                               MessageBox.Show("Are you sure you wish to archive these databases. The data will not be loaded into the data query tool for querying until the database is restored.", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question) : 
                               MessageBox.Show("Are you sure you wish to archive this database. The data will not be loaded into the data query tool for querying until the database is restored.", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.No) return;
                    // The manager is given the model Ids, not the names; the selection is
                    // enumerated again for each use.
                    await manager.ArchiveDatabasesAsync(SelectedArchiveDatabases.Select(i => i.Database.Id));
                    foreach (var database in SelectedArchiveDatabases)
                    {
                        // Copies each model's State into the row's display text so the grid shows
                        // it before the reload finishes.
                        database.State = database.Database.State.ToString();
                    }
                }
                else if (a.State == ArchiveDatabaseState.Archived)
                {
                    var result = SelectedArchiveDatabases.Count() > 1 ? 
                               MessageBox.Show("Are you sure you wish to restore these archived databases. The data will not be loaded into the data query tool for querying until the database is restored.", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question) : 
                               MessageBox.Show("Are you sure you wish to restore this archived database. The data will not be loaded into the data query tool for querying until the database is restored.", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.No) return;
                    await manager.FinalizeDatabasesAsync(SelectedArchiveDatabases.Select(i => i.Database.Id));
                    foreach (var database in SelectedArchiveDatabases)
                    {
                        database.State = database.Database.State.ToString();
                    }
                }


                // The filtered view and the button text both depend on the states that just
                // changed, so both are raised before the full reload.
                NotifyOfPropertyChange("ViewedArchiveDatabases");
                NotifyOfPropertyChange("ArchiveRestoreButtonContent");

                await UpdateDatabasesAsync();
            }
            catch (Exception e)
            {
                // Any failure, from the manager or from the reload, is shown to the user and also
                // traced.
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Enabled only for a non-empty selection that holds no Active database; for example, one
        /// Finalized and one Archived row together still enable it.
        /// </summary>
        public bool CanArchiveRestore()
        {
            if (SelectedArchiveDatabases != null && SelectedArchiveDatabases.Any())
            {
                return !SelectedArchiveDatabases.Any(s => s.Database.State == ArchiveDatabaseState.Active);
            }
            return false;
        }

        /// <summary>
        /// Get the ArchiveRestoreButtonContent.
        /// </summary>
        public string ArchiveRestoreButtonContent
        {
            get
            {
                // Only a first row in the Finalized state shows the archive title; no selection or
                // any other state falls through to the restore title.
                if (SelectedArchiveDatabases != null && SelectedArchiveDatabases.Any() &&
                    SelectedArchiveDatabases.First().Database.State == ArchiveDatabaseState.Finalized)
                {
                    return Strings.ArchiveToolTipTitle;
                }
                return Strings.RestoreToolTipTitle;
            }
        }

        /// <summary>
        /// Get the ArchiveRestoreToolTip.
        /// </summary>
        public string ArchiveRestoreToolTip
        {
            get
            {
                // Unlike the button text, the tooltip is empty when nothing is selected or when
                // the first row is neither Finalized nor Archived.
                if (SelectedArchiveDatabases != null && SelectedArchiveDatabases.Any())
                {
                    ArchiveDatabaseViewModel first = SelectedArchiveDatabases.First();
                    if (first.Database.State == ArchiveDatabaseState.Finalized)
                    {
                        return Strings.ArchiveToolTipTitle;
                    }
                    if (first.Database.State == ArchiveDatabaseState.Archived)
                    {
                        return Strings.RestoreToolTipTitle;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Get the ArchiveRestoreToolTipContent.
        /// </summary>
        public string ArchiveRestoreToolTipContent
        {
            get
            {
                if (SelectedArchiveDatabases != null && SelectedArchiveDatabases.Any())
                {
                    ArchiveDatabaseViewModel first = SelectedArchiveDatabases.First();
                    if (first.Database.State == ArchiveDatabaseState.Finalized)
                    {
                        return Strings.ArchiveToolTipContent;
                    }
                    if (first.Database.State == ArchiveDatabaseState.Archived)
                    {
                        return Strings.RestoreToolTipContent;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Get or set the ShowArchived.
        /// </summary>
        public bool ShowArchived
        {
            get { return showArchived; }
            set
            {
                // Switching the flag changes which rows the filtered view yields, so that property
                // is raised first.
                showArchived = value;
                NotifyOfPropertyChange("ViewedArchiveDatabases");
                NotifyOfPropertyChange("ShowArchived");
            }
        }

        /// <summary>
        /// Gets the BackupOnDemandCommand.
        /// </summary>
        public ICommand BackupOnDemandCommand
        {
            get
            {
                // RelayCommand runs BackupOnDemand synchronously, and Backup blocks until sqlcmd
                // exits.
                return backupOnDemandCommand ?? (backupOnDemandCommand = new RelayCommand(param => BackupOnDemand(), param => CanbackupOnDemand()));
            }
        }

        private void BackupOnDemand()
        {
            try
            {
                // ToList takes a snapshot of the names so the backup is unaffected by later
                // selection changes.
                List<string> databaseNames = SelectedOnDemandDatabases.Select(s => s.DatabaseName).ToList();
                Backup(databaseNames, BackupLocation, CustomBackupArgs);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool CanbackupOnDemand()
        {
            // Needs both a backup path that DirectoryInfo accepts and at least one selected
            // on-demand row.
            return IsValidDirectory(BackupLocation) && (SelectedOnDemandDatabases != null && SelectedOnDemandDatabases.Any());
        }

        /// <summary>
        /// Gets the DetachOnDemandCommand.
        /// </summary>
        public ICommand DetachOnDemandCommand
        {
            get { return detachOnDemandCommand ?? (detachOnDemandCommand = new AsyncDelegateCommand(DetachOnDemand, CanDetachOnDemand)); }
        }

        private async Task DetachOnDemand()
        {
            // The names are captured before the first await, so a selection change during the
            // operation does not alter which databases are detached.
            List<string> databaseNames = SelectedOnDemandDatabases.Select(s => s.DatabaseName).ToList();
            try
            {

                // The registrations are removed first in a single save; if any name is not
                // registered, the exception comes before the save, so nothing is removed and no
                // database is detached.
                await RemoveDatabasesFromOnDemand(databaseNames);
                foreach (string name in databaseNames)
                {
                    try
                    {
                        // Each detach has its own try block, so one failure is reported and the
                        // loop moves on, even though every registration is already gone.
                        Detach(name);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message, "Detach", MessageBoxButton.OK, MessageBoxImage.Error);                     
                    }
                }
                // The reload is started but not awaited, so this method returns before the list is
                // rebuilt.
                UpdateDatabasesAsync();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Detach", MessageBoxButton.OK, MessageBoxImage.Error);             
            }
        }

        public bool CanDetachOnDemand()
        {
            // Requires administrator rights and a non-null selection; the selection may be empty.
            return Security.IsAdministrator && SelectedOnDemandDatabases != null;
        }

        /// <summary>
        /// Gets the BackupArchiveCommand.
        /// </summary>
        public ICommand BackupArchiveCommand
        {
            get
            {
                return backupArchiveCommand ?? (backupArchiveCommand = new RelayCommand(param => BackupArchive(), param => CanbackupArchive()));
            }
        }

        private void BackupArchive()
        {
            try
            {
                List<string> databaseNames = SelectedArchiveDatabases.Select(s => s.DatabaseName).ToList();
                Backup(databaseNames, BackupLocation, CustomBackupArgs);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool CanbackupArchive()
        {
            return IsValidDirectory(BackupLocation) && (SelectedArchiveDatabases != null && SelectedArchiveDatabases.Any());
        }

        /// <summary>
        /// Gets the DetachArchiveCommand.
        /// </summary>
        public ICommand DetachArchiveCommand
        {
            get { return detachArchiveCommand ?? (detachArchiveCommand = new AsyncDelegateCommand(DetachArchive, CanDetachArchive)); }
        }

        private async Task DetachArchive()
        {
            // Same order as DetachOnDemand: names are taken first, registrations removed next,
            // then each database is detached separately.
            List<string> databaseNames = SelectedArchiveDatabases.Select(s => s.DatabaseName).ToList();
            try
            {
                await RemoveDatabasesFromArchive(databaseNames);
                foreach (string name in databaseNames)
                {
                    try
                    {
                        Detach(name);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message, "Detach", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                UpdateDatabasesAsync();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Detach", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// This single-name variant saves at once and traces only after the save succeeds.
        /// </summary>
        private async Task RemoveDatabaseFromArchive(string databaseName)
        {
            using (var context = ProjectContext.Create(connectionProvider, Config.ProjectName)) 
            {
                var actualModel = context.ArchiveDatabases.FirstOrDefault(s => s.DatabaseName == databaseName);
                if (actualModel == null)
                {
                    throw new InvalidOperationException("Cannot find database to remove");                
                }
                context.ArchiveDatabases.Remove(actualModel);
                await context.SaveChangesAsync();
                Trace.WriteLine("Removed " + databaseName + " from Archive databases list");
            }
        }

        /// <summary>
        /// All removals go through one context and one SaveChangesAsync. The trace line for a name
        /// is written before the save, so a later missing name can leave trace lines for removals
        /// that were never saved.
        /// </summary>
        private async Task RemoveDatabasesFromArchive(IEnumerable<string> databaseNames)
        {
            using (var context = ProjectContext.Create(connectionProvider, Config.ProjectName))
            {
                foreach (string name in databaseNames)
                {
                    var actualModel = context.ArchiveDatabases.FirstOrDefault(s => s.DatabaseName == name);
                    if (actualModel == null)
                    {
                        throw new InvalidOperationException("Cannot find database to remove: " + name);
                    }
                    Trace.WriteLine("Removed " + name + " from Archive databases list");
                    context.ArchiveDatabases.Remove(actualModel);
                }

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Mirrors RemoveDatabasesFromArchive for the on-demand table, with the same rule of
        /// throwing before the save on the first unknown name.
        /// </summary>
        private async Task RemoveDatabasesFromOnDemand(IEnumerable<string> databaseNames)
        {
            using (var context = ProjectContext.Create(connectionProvider, Config.ProjectName))
            {
                foreach (string name in databaseNames)
                {
                    var actualModel = context.OnDemandDatabases.FirstOrDefault(s => s.DatabaseName == name);
                    if (actualModel == null)
                    {
                        throw new InvalidOperationException("Cannot find database to remove: " + name);
                    }
                    Trace.WriteLine("Removed " + name + " from OnDemand databases list");
                    context.OnDemandDatabases.Remove(actualModel);
                }

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// A single-name on-demand removal that saves immediately and traces after the save.
        /// </summary>
        private async Task RemoveDatabaseFromOnDemand(string databaseName)
        {
            using (var context = ProjectContext.Create(connectionProvider, Config.ProjectName))
            {
                var actualModel = context.OnDemandDatabases.FirstOrDefault(s => s.DatabaseName == databaseName);
                if (actualModel == null)
                {
                    throw new InvalidOperationException("Cannot find database to remove");
                }
                context.OnDemandDatabases.Remove(actualModel);

                await context.SaveChangesAsync();
                Trace.WriteLine("Removed " + databaseName + " from OnDemand databases list");
            }
        }

        /// <summary>
        /// All returns true for an empty sequence, so a non-null but empty selection enables the
        /// command and results in a save with no changes and no detach.
        /// </summary>
        public bool CanDetachArchive()
        {
            return Security.IsAdministrator && SelectedArchiveDatabases != null && SelectedArchiveDatabases.All(s => s.Database.State == ArchiveDatabaseState.Finalized);
        }

        /// <summary>
        /// Gets the AddArchiveCommand.
        /// </summary>
        public ICommand AddArchiveCommand
        {
            get
            {
                return addArchiveCommand ?? (addArchiveCommand = new RelayCommand(param => AddArchive(), param => CanAddArchive()));
            }
        }

        /// <summary>
        /// Opens the database picker and registers each picked name that is not yet in the archive
        /// table as Finalized, reading its data time range from its own sessions. All new rows are
        /// saved together, and the list is reloaded whether or not the dialog was confirmed.
        /// </summary>
        private void AddArchive()
        {
            var viewModel = new DatabaseSelectionViewModel(connectionProvider);
            if (DialogHelper.ShowDialog(viewModel, null, new Dictionary<string, object> { { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight } }) == true)
            {
                IEnumerable<string> selectedDatabases = viewModel.SelectedDatabases;
                if (selectedDatabases != null && selectedDatabases.Any())
                {
                    using (ProjectContext context = ProjectContext.Create(connectionProvider, Config.ProjectName))
                    {
                        foreach (string name in selectedDatabases)
                        {
                            // A name that already has an archive registration is skipped rather
                            // than updated.
                            var actualModel = context.ArchiveDatabases.FirstOrDefault(s => s.DatabaseName == name);
                            if (actualModel != null) continue;

                            // Archive registrations store the connection string from
                            // GetConnectionStringNoLocation, while on-demand registrations use
                            // GetConnectionString.
                            var arch = new ArchiveDatabase().WithConnectionString(
                                connectionProvider.GetConnectionStringNoLocation(name));
                            arch.State = ArchiveDatabaseState.Finalized;
                            arch.DatabaseName = name;

                            using (var target = DataArchiveContext.Create(connectionProvider, arch.DatabaseName))
                            {
                                // ToList loads every session into memory, and the minimum and
                                // maximum are then computed on that list.
                                var sessions = target.Sessions.ToList();
                                if (sessions.Any())
                                {
                                    var minTime = sessions.Min(s => s.UtcStartTime);
                                    var maxTime = sessions.Max(s => s.UtcEndTime);
                                    arch.MinimumTimeUtc = minTime;
                                    arch.MaximumTimeUtc = maxTime;
                                }
                                else
                                {
                                    // An empty database gets the no-data markers, which
                                    // FormatDateTime shows as "--".
                                    arch.MinimumTimeUtc = DateTime.MinValue;
                                    arch.MaximumTimeUtc = DateTime.MaxValue;
                                }
                            }

                            context.ArchiveDatabases.Add(arch);
                        }
                        // One SaveChanges writes every new registration; an exception here saves
                        // none of them.
                        context.SaveChanges();
                    }
                }
            }
            UpdateDatabasesAsync();
        }

        public bool CanAddArchive()
        {
            return true;
        }

        /// <summary>
        /// Gets the AddOnDemandCommand.
        /// </summary>
        public ICommand AddOnDemandCommand
        {
            get
            {
                return addOnDemandCommand ?? (addOnDemandCommand = new RelayCommand(param => AddOnDemand(), param => CanAddOnDemand()));
            }
        }

        /// <summary>
        /// Like AddArchive, but new rows are Active with an empty description, a database with no
        /// sessions keeps the model's default times, and no reload is started afterwards.
        /// </summary>
        private void AddOnDemand()
        {
            var viewModel = new DatabaseSelectionViewModel(connectionProvider);
            if (DialogHelper.ShowDialog(viewModel, null, new Dictionary<string, object> { { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight } }) == true)
            {
                IEnumerable<string> selectedDatabases = viewModel.SelectedDatabases;
                if (selectedDatabases != null && selectedDatabases.Any())
                {
                    using (ProjectContext context = ProjectContext.Create(connectionProvider, Config.ProjectName))
                    {
                        foreach (string name in selectedDatabases)
                        {
                            var actualModel = context.OnDemandDatabases.FirstOrDefault(s => s.DatabaseName == name);
                            if (actualModel != null) continue;

                            var arch = new OnDemandDatabase().WithConnectionString(connectionProvider.GetConnectionString(name));
                            arch.State = ArchiveDatabaseState.Active;
                            arch.DatabaseName = name;
                            arch.Description = string.Empty;

                            using (var target = DataArchiveContext.Create(connectionProvider, arch.DatabaseName))
                            {
                                // Here Any, Min and Max each run as separate queries against the
                                // target database instead of on a loaded list.
                                if (target.Sessions.Any())
                                {
                                    var minTime = target.Sessions.Min(s => s.UtcStartTime);
                                    var maxTime = target.Sessions.Max(s => s.UtcEndTime);
                                    arch.MinimumTimeUtc = minTime;
                                    arch.MaximumTimeUtc = maxTime;
                                }
                            }

                            context.OnDemandDatabases.Add(arch);
                        }
                        context.SaveChanges();
                    }
                }
            }
        }

        public bool CanAddOnDemand()
        {
            return true;
        }


        /// <summary>
        /// Starts sqlcmd with the built arguments and no window, sends each non-empty line of
        /// standard output and standard error to the trace, and blocks the calling thread until the
        /// process exits. The exit code is not read, so a failed backup shows up only in the trace
        /// lines.
        /// </summary>
        void Backup(IEnumerable<string> databaseNames, string filePath, string customArgs)
        {
            var filename = "sqlcmd";
            var args = GetBackupString(databaseNames, filePath, connectionProvider, customArgs);
            var info = new ProcessStartInfo
            {
                FileName = filename,
                Arguments = args,
                CreateNoWindow = true,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };

            // The logged command is built a second time with hidePassword set, so the trace shows
            // "****" in place of the password.
            Trace.WriteLine("Database Backup Command> sqlcmd " + GetBackupString(databaseNames, filePath, connectionProvider, customArgs, true) + " ");
            using (var p = new Process())
            {
                p.StartInfo = info;
                // The handlers must be attached before Start and the asynchronous reads begun
                // after it; reading both streams asynchronously keeps a full pipe buffer from
                // stalling the child process.
                p.OutputDataReceived += (sender, e) =>
                {
                    if (!string.IsNullOrEmpty(e.Data)) Trace.WriteLine("Output: " + e.Data);
                };
                p.ErrorDataReceived += (sender, e) =>
                {
                    if (!string.IsNullOrEmpty(e.Data)) Trace.WriteLine("Error: " + e.Data);
                };
                p.Start();
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                // With asynchronous reads in use, the parameterless WaitForExit also waits until
                // both redirected streams have been read to the end.
                p.WaitForExit();
            }
        }

        static string GetBackupString(IEnumerable<string> databaseNames, string backupFilePath, IHaveConnectionInfo connectionInfo, string custmArgs, bool hidePassword = false)
        {
            var builder = new StringBuilder();
            // Only SQL authentication adds -U and -P; with integrated security sqlcmd receives no
            // credentials.
            if (!connectionInfo.IntegratedSecurity)
            {
                builder.Append("-U ");
                builder.Append(QuoteArgument(connectionInfo.UserName) + " ");
                builder.Append(" -P " + (hidePassword ? "****" : QuoteArgument(connectionInfo.Password)) + " ");
            }

            builder.Append(String.Format("-S {0} ", QuoteArgument(connectionInfo.ServerName)));

            var query = new StringBuilder();
            query.Append("EXECUTE dbo.DatabaseBackup @Databases = '");
            // All names go into one comma-separated literal; each apostrophe is doubled, so A'B
            // becomes A''B.
            query.Append(String.Join(",", databaseNames.Select(EscapeSqlLiteral)));
            query.Append("', @Directory = '");
            query.Append(EscapeSqlLiteral(backupFilePath));
            // The custom args are appended unescaped after the last parameter, so they must
            // themselves form valid text at that point of the statement.
            query.Append("', @BackupType = 'FULL' " + custmArgs);

            // The procedure is run in master, and -b makes sqlcmd exit with an error code when the
            // statement fails.
            builder.Append("-d master -Q " + QuoteArgument(query.ToString()) + " -b");
            return builder.ToString();
        }

        /// <summary>
        /// Wraps a value in double quotes using the Windows command-line parsing rules. Backslashes
        /// before a quote are doubled plus one, backslashes before any other character are kept,
        /// and trailing backslashes are doubled before the closing quote. For example, a"b becomes
        /// "a\"b", C:\dir\ becomes "C:\dir\\", and null becomes "".
        /// </summary>
        static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // For x\" the pending count is 1 when the quote arrives, so 1*2+1 = 3 backslashes
                // are written, giving x\\\" inside the quotes.
                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                builder.Append(c);
            }
            // Trailing backslashes are doubled so the closing quote is not read as escaped.
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }

        static string EscapeSqlLiteral(string value)
        {
            // Doubling apostrophes keeps the value inside a single-quoted T-SQL literal; null is
            // passed through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Checks existence with the database's own connection string, then closes open connections
        /// and detaches it through master. It then checks again and throws if the database is still
        /// present. A database that was already absent just produces the trace line.
        /// </summary>
        private void Detach(string databaseName)
        {
            var sqlServerManager = new SqlServerManager();
            if (sqlServerManager.DatabaseExists(connectionProvider.GetConnectionStringNoLocation(databaseName)))
            {
                sqlServerManager.BreakConnections(connectionProvider.GetConnectionStringNoLocation("master"), databaseName);
                sqlServerManager.DetachDatabase(connectionProvider.GetConnectionStringNoLocation("master"), databaseName);
            }

            if (sqlServerManager.DatabaseExists(connectionProvider.GetConnectionStringNoLocation(databaseName)))
                throw new InvalidOperationException("Failed to detach database");

            Trace.Write("Detached " + databaseName + " from Sql Server");
        }

        /// <summary>
        /// Read from the service config on every get; SelectFolder writes the config and then
        /// raises this property.
        /// </summary>
        public string BackupLocation
        {
            get { return service.ArchiveConfig.BackupLocation; }      
        }

        public string CustomBackupArgs
        {
            get { return service.ArchiveConfig.CustomBackupArgs; }
        }


        /// <summary>
        /// Gets the ModifyArgsCommand.
        /// </summary>
        public ICommand ModifyArgsCommand
        {
            get { return modifyArgsCommand ?? (modifyArgsCommand = new RelayCommand(param => ModifyArgs(), param => Security.IsAdministrator)); }
        }

        private void ModifyArgs()
        {
            // An empty entry or a cancelled dialog leaves the stored args unchanged, so this
            // dialog cannot clear them.
            var viewModel = new ModifyCustomArgsViewModel(service.ArchiveConfig.CustomBackupArgs);
            if (DialogHelper.ShowDialog(viewModel, null, null) == true && !string.IsNullOrEmpty(viewModel.Value))
            {
                var config = service.ArchiveConfig;
                config.CustomBackupArgs = viewModel.Value;
                // The config is written back before observers are told, so they read the new
                // value.
                service.UpdateConfig(config);
                service.NotifyChanged();
                NotifyOfPropertyChange("CustomBackupArgs");
            }
        }

        /// <summary>
        /// Gets the SelectFolderCommand.
        /// </summary>
        public ICommand SelectFolderCommand
        {
            get { return selectFolderCommand ?? (selectFolderCommand = new RelayCommand(param => SelectFolder(), param => Security.IsAdministrator)); }
        }

        private void SelectFolder()
        {
            // Create a new folder picker.
            var picker = new CommonOpenFileDialog
            {
                Title = "Select Backup Root Directory", 
                IsFolderPicker = true, 
                AddToMostRecentlyUsedList = true, 
                EnsureValidNames = true, 
                ShowPlacesList = true
            };
            // The new path is stored only when the dialog returns Ok and DirectoryInfo accepts the
            // chosen path.
            if (picker.ShowDialog() == CommonFileDialogResult.Ok && IsValidDirectory(picker.FileName))
            {
                var config = service.ArchiveConfig;
                config.BackupLocation = picker.FileName;
                service.UpdateConfig(config);
            }
            // Observers are notified even when the dialog was cancelled and nothing changed.
            service.NotifyChanged();
            NotifyOfPropertyChange("BackupLocation");
        }

        /// <summary>
        /// Returns false only when the DirectoryInfo constructor throws, as it does for a null,
        /// empty or malformed path. It does not check that the folder exists, so a well-formed path
        /// to a missing folder returns true.
        /// </summary>
        private bool IsValidDirectory(string fileName)
        {
            try
            {
                var info = new DirectoryInfo(fileName);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
