/*
 * Screen for building and running an archive data query: the user picks archive databases, the
 * screen gathers their data sources into a hierarchy and their overall time range, and one
 * DataQuery is edited through a DataQueryConfigurationViewModel. Setup is chained: once the
 * database service is initialized, the manager is awaited, and then Initialize fills
 * AvailableDatabases and SelectedDatabases and calls InitializeSelector to build the
 * DataSourceSelector. The shared state is selectedDataBaseIds: it is read from the query service,
 * rewritten whenever SelectedDatabases changes, and written back by SaveChanges. Changing the
 * database selection enables the apply command, which saves, throws away the selector and rebuilds
 * it. Running a query shows a cancellable progress window and fills Results; import and export
 * move query settings to and from .4dq files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Sql;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.DataArchive.Controls.DataSourceSelector;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.Models;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DataArchive.Query.Persistence;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

using Microsoft.Win32;

using IDatabaseService = ElleVo.DataArchive.Interfaces.IDatabaseService;
using MessageBox = ElleVo.Framework.MessageBox;
using Trace = System.Diagnostics.Trace;

namespace ElleVo.DataArchive.Query.ViewModels
{
    /// <summary>
    /// Offers Save and Revert; HasChanges, SaveChanges and RevertChanges combine the selector's
    /// dirty flag with the configuration view model's own change tracking.
    /// </summary>
    internal class DataQueryViewModel : SaveableScreen
    {
        private readonly IArchiveDatabaseService archiveDatabaseService;
        private readonly SqlServerConnectionProperties connectionProperties;
        private ArchiveDatabaseManager manager;
        private DateTime queryStartUtc;
        private DateTime queryEndUtc;
        private bool showQueryResults;

        private DateTime minAvailableUtc;
        private DateTime maxAvailableUtc;

        private IDataQueryService dataQueryService;

        private DataQuery localDataQuery;

        private DataSourceSelectorModel dataSourceSelectorModel;

        /// <summary>
        /// Starts as the list object taken from the query service's SelectedDatabases;
        /// OnDatabasesChanged replaces it with a new list of the ids currently in
        /// SelectedDatabases.
        /// </summary>
        private IList<int> selectedDataBaseIds;

        private string selectedObservationType;

        private DataSourceSelectorViewModel dataSourceSelector;

        /// <summary>
        /// Set by the selector's SelectionChanged event and cleared by SaveChanges and
        /// RevertChanges; while true, HasChanges reports true.
        /// </summary>
        private bool dataSelectedChanged;

        private DataQueryConfigurationViewModel localDataQueryVm;
        private DataQueryResultsViewModel results;

        /// <summary>
        /// One filter shared by the open and save dialogs, so import and export only offer .4dq
        /// files.
        /// </summary>
        private string filter = "4D Nav Data Query File (*.4dq)|*.4dq";
        private IEnumerable<HierarchyBuilder<DataSource>.Item> Items;
        private AddRangeObservableCollection<ArchiveDatabase> selectedDatabases;
        private RelayCommand selectDbsCommand;
        private RelayCommand applySelectedDbChangesCommand;
        /// <summary>
        /// Set by any change to the SelectedDatabases collection and cleared after the initial load
        /// and by ApplySelectedDbChanges; it alone decides whether the apply command can run.
        /// </summary>
        private bool databasesChanged;

        private RelayCommand importCommand;
        private RelayCommand exportCommand;

        /// <summary>
        /// The service and connection properties are null-checked; dataQueryService is used
        /// straight away to seed the selected database ids.
        /// </summary>
        public DataQueryViewModel(IArchiveDatabaseService service, IDataQueryService dataQueryService, SqlServerConnectionProperties connectionProperties)
            : base(DialogButtons.Save | DialogButtons.Revert)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            if (connectionProperties == null)
            {
                throw new ArgumentNullException(nameof(connectionProperties));
            }

            this.archiveDatabaseService = service;
            this.connectionProperties = connectionProperties;
            this.selectedObservationType = string.Empty;
            this.selectedDataBaseIds = dataQueryService.SelectedDatabases;
            this.AvailableDatabases = new ObservableCollection<ArchiveDatabase>();
            // Assigning through the property, rather than the field, hooks CollectionChanged so
            // later edits reach OnDatabasesChanged.
            this.SelectedDatabases = new AddRangeObservableCollection<ArchiveDatabase>();

            // When the service and its manager are already initialized, Initialize and
            // InitializeSelector run right here, before localDataQuery and localDataQueryVm are
            // set below; that is why InitializeSelector null-checks LocalDataQueryVm, and why the
            // constructor below passes whatever selector exists at that point.
            if (this.archiveDatabaseService.Initialized)
            {
                this.SetManager(this.archiveDatabaseService.DatabaseManager);
            }
            else
            {
                this.archiveDatabaseService.InitializationComplete += this.OnServiceInitializationComplete;
            }

            this.dataQueryService = dataQueryService;
            // Picks the first query not named "QuickFixQuery"; if there is none, a "New Query" is
            // added to the service and taken back as the last entry of DataQueries.
            if (dataQueryService.DataQueries.Any(s => s.Name != "QuickFixQuery"))
            {
                this.localDataQuery = dataQueryService.DataQueries.First(s => s.Name != "QuickFixQuery");
            }
            else
            {
                dataQueryService.Add(new DataQuery { Name = "New Query" });
                this.localDataQuery = dataQueryService.DataQueries.Last();
            }

            // The configuration view model gets no dialog buttons of its own, because this
            // screen's Save and Revert drive it.
            this.localDataQueryVm = new DataQueryConfigurationViewModel(this.localDataQuery, this.DataSourceSelector, DialogButtons.None)
            {
                ShowQueryMethodOptions = true
            };
        }

        public DataSourceSelectorViewModel DataSourceSelector
        {
            get
            {
                return this.dataSourceSelector;
            }

            // Moves the SelectionChanged subscription from the old selector to the new one; the
            // change notification is raised only for a non-null value, so setting null, as
            // ApplySelectedDbChanges does, does not refresh bindings.
            set
            {
                if (this.dataSourceSelector != null)
                {
                    this.dataSourceSelector.SelectionChanged -= this.OnSelectionChanged;
                }

                this.dataSourceSelector = value;
                if (this.dataSourceSelector != null)
                {
                    this.dataSourceSelector.SelectionChanged += this.OnSelectionChanged;
                    this.NotifyOfPropertyChange("DataSourceSelector");
                }
            }
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            this.dataSelectedChanged = true;
        }

        public DataQueryConfigurationViewModel LocalDataQueryVm
        {
            get { return this.localDataQueryVm; }
            set
            {
                this.localDataQueryVm = value;
                this.NotifyOfPropertyChange("LocalDataQueryVm");
            }
        }

        /// <summary>
        /// Reads the query through the configuration view model, so running a query uses that view
        /// model's DataQuery, while import and export work on localDataQuery.
        /// </summary>
        private DataQuery selectedDataQuery
        {
            get
            {
                if (this.LocalDataQueryVm == null)
                {
                    return null;
                }

                return this.LocalDataQueryVm.DataQuery;
            }
        }

        public bool ShowQueryResults
        {
            get
            {
                return this.showQueryResults;
            }

            private set
            {
                if (value == this.showQueryResults)
                {
                    return;
                }
                this.showQueryResults = value;
                this.NotifyOfPropertyChange("ShowQueryResults");
            }
        }

        public DataQueryResultsViewModel Results
        {
            get { return this.results; }
            set
            {
                this.results = value;
                this.NotifyOfPropertyChange("Results");
            }
        }

        private DateTime QueryStartUtc
        {
            get
            {
                return this.queryStartUtc;
            }

            // Setting the private UTC property notifies the display property; setting
            // QueryStartDisplayTime writes the field directly and raises no notification.
            set
            {
                if (value != this.queryStartUtc)
                {
                    this.queryStartUtc = value;
                    this.NotifyOfPropertyChange("QueryStartDisplayTime");
                }
            }
        }

        public DateTime QueryStartDisplayTime
        {
            get
            {
                return this.queryStartUtc.ToDisplayKind();
            }

            set
            {
                // The entered value is labelled with the display kind and then converted: if that
                // kind is Utc the value is kept as is, and if it is Local it is shifted by the
                // machine's UTC offset.
                this.queryStartUtc = DateTime.SpecifyKind(value, DateTimePreferences.DateTimeKindDisplay).ToUniversalTime();
            }
        }

        private DateTime QueryEndUtc
        {
            get
            {
                return this.queryEndUtc;
            }

            set
            {
                if (value != this.queryEndUtc)
                {
                    this.queryEndUtc = value;
                    this.NotifyOfPropertyChange("QueryEndDisplayTime");
                }
            }
        }

        public DateTime QueryEndDisplayTime
        {
            get
            {
                return this.queryEndUtc.ToDisplayKind();
            }

            set
            {
                this.queryEndUtc = DateTime.SpecifyKind(value, DateTimePreferences.DateTimeKindDisplay).ToUniversalTime();
            }
        }

        private void OnServiceInitializationComplete(object sender, EventArgs e)
        {
            // Unsubscribes first so this handler runs only once; SetManager may then have to wait
            // for the manager's own initialization.
            this.archiveDatabaseService.InitializationComplete -= this.OnServiceInitializationComplete;
            this.SetManager(this.archiveDatabaseService.DatabaseManager);
        }

        private void OnManagerInitializationComplete(object sender, EventArgs e)
        {
            this.manager.InitializationComplete -= this.OnManagerInitializationComplete;
            this.Initialize();
        }

        /// <summary>
        /// Continues the setup chain: if the manager is ready, Initialize runs at once; otherwise
        /// it runs from the manager's InitializationComplete, whose handler unsubscribes itself.
        /// </summary>
        private void SetManager(ArchiveDatabaseManager archiveDatabaseManager)
        {
            this.manager = archiveDatabaseManager;
            if (this.manager.Initialized)
            {
                this.Initialize();
            }
            else
            {
                this.manager.InitializationComplete += this.OnManagerInitializationComplete;
            }
        }

        public ObservableCollection<ArchiveDatabase> AvailableDatabases { get; set; }

        public AddRangeObservableCollection<ArchiveDatabase> SelectedDatabases
        {
            get => this.selectedDatabases;
            // Handlers are moved only when a different collection instance is assigned, but the
            // count and names are re-notified on every assignment.
            set
            {
                if (!ReferenceEquals(this.selectedDatabases, value))
                {
                    if (this.selectedDatabases != null)
                    {
                        this.selectedDatabases.CollectionChanged -= this.OnDatabasesChanged;
                    }

                    this.selectedDatabases = value;

                    if (this.selectedDatabases != null)
                    {
                        this.selectedDatabases.CollectionChanged += this.OnDatabasesChanged;
                    }
                }

                this.NotifyOfPropertyChange(nameof(this.NumberOfDatabasesSelected));
                this.NotifyOfPropertyChange(nameof(this.SelectedDatabaseNames));
            }
        }

        /// <summary>
        /// For example, three selected databases give "3 Items selected".
        /// </summary>
        public string NumberOfDatabasesSelected => this.SelectedDatabases.Count + " Items selected";

        public string SelectedDatabaseNames => string.Join("\n", this.SelectedDatabases.Select(x => x.DatabaseName).ToArray());

        /// <summary>
        /// Rebuilds the whole id list from the collection on each change, so the Clear and AddRange
        /// in SelectDbs first give an empty list and then the final one.
        /// </summary>
        private void OnDatabasesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.databasesChanged = true;
            this.selectedDataBaseIds = (sender as IEnumerable<ArchiveDatabase>).Select(s => s.Id).ToList();

            this.NotifyOfPropertyChange(nameof(this.NumberOfDatabasesSelected));
            this.NotifyOfPropertyChange(nameof(this.SelectedDatabaseNames));
        }

        public RelayCommand SelectDbsCommand
        {
            get
            {
                return this.selectDbsCommand ?? (this.selectDbsCommand = new RelayCommand(p =>
                {
                    this.SelectDbs();
                }));
            }
        }

        /// <summary>
        /// Shows a modal selection dialog; only a true result replaces the selection with the rows
        /// marked IsUsed, and a cancelled dialog leaves it unchanged.
        /// </summary>
        public void SelectDbs()
        {
            var dialog = new SelectDbsViewModel(this);
            var result = DialogHelper.ShowDialog(dialog);

            if (result.GetValueOrDefault())
            {
                this.SelectedDatabases.Clear();
                this.SelectedDatabases.AddRange(dialog.DbSelections.Where(t => t.IsUsed).Select(s => s.ArchiveDb));
            }

            this.NotifyOfPropertyChange(nameof(this.NumberOfDatabasesSelected));
            this.NotifyOfPropertyChange(nameof(this.SelectedDatabaseNames));
        }

        /// <summary>
        /// Matches the ids against all current databases from the service's manager, whatever their
        /// state, whereas Initialize lists only Active and Finalized databases as available.
        /// </summary>
        private IEnumerable<ArchiveDatabase> SelectedDatabasesFromSelectedIds => this.archiveDatabaseService.DatabaseManager.AllCurrentArchiveDatabases().Where(s => this.selectedDataBaseIds.Contains(s.Id));

        /// <summary>
        /// Each available database is added through the application dispatcher, so the bound
        /// collection is changed on the UI thread.
        /// </summary>
        private void Initialize()
        {
            foreach (var database in this.manager.AllCurrentArchiveDatabases().Where(i => i.State == ArchiveDatabaseState.Active || i.State == ArchiveDatabaseState.Finalized))
            {
                Application.Current.Dispatcher.Invoke(() => this.AvailableDatabases.Add(database));
            }

            // This AddRange fires OnDatabasesChanged and sets databasesChanged, so the flag is
            // reset right after; otherwise the initial load would enable the apply command.
            this.SelectedDatabases.AddRange(this.AvailableDatabases.Where(s => this.selectedDataBaseIds.Contains(s.Id)));
            this.databasesChanged = false;

            this.InitializeSelector();
        }

        /// <summary>
        /// The time range starts inverted (min at MaxValue, max at MinValue) so the first database
        /// replaces both bounds; if no database is selected, the range stays inverted. Data sources
        /// are keyed by DataSourceId, so a source read again from another session or database
        /// replaces the earlier entry.
        /// </summary>
        private void InitializeSelector()
        {
            this.minAvailableUtc = DateTime.MaxValue;
            this.maxAvailableUtc = DateTime.MinValue;

            Dictionary<Guid, DataSource> dataSources = new Dictionary<Guid, DataSource>();

            foreach (var database in this.SelectedDatabasesFromSelectedIds)
            {
                try
                {
                    // The time range is taken before the context is opened, so a database that
                    // fails during the data source read still widens the range.
                    var minTime = database.MinimumTimeUtc;
                    var maxTime = database.MaximumTimeUtc;

                    if (minTime < this.minAvailableUtc)
                    {
                        this.minAvailableUtc = minTime;
                    }
                    if (maxTime > this.maxAvailableUtc)
                    {
                        this.maxAvailableUtc = maxTime;
                    }

                    using (var dbContext = DataArchiveContext.Create(archiveDatabaseService.ConnectionProvider, database.DatabaseName))
                    {
                        foreach (var session in dbContext.Sessions)
                        {
                            foreach (var ds in dbContext.DataSources.Where(s => s.SessionId == session.Id).Include(i => i.Parent))
                            {
                                dataSources[ds.DataSourceId] = ds;                                
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failing database is logged and skipped, and the selector is built from the
                    // databases that could be read.
                    Trace.WriteLine("Error accessing database to initialize data query selector " + database.DatabaseName + ": " + e.ToString());
                    continue;
                }
            }

            // Sources with no Parent use Guid.Empty as their parent key and become top-level
            // items.
            this.Items = HierarchyBuilder<DataSource>.BuildHierarchy(dataSources.Values.ToList(), i => i.DataSourceId, i =>  i.Parent == null ? Guid.Empty : i.Parent.DataSourceId);

            // Assigned through the private properties so the display-time bindings are notified.
            this.QueryStartUtc = this.minAvailableUtc;
            this.QueryEndUtc = this.maxAvailableUtc;

            // The selector model gets the current id list, and RunQueryAsync later reads its
            // SelectedStart and SelectedEnd as the query range.
            this.dataSourceSelectorModel = new DataSourceSelectorModel(this.archiveDatabaseService, this.selectedDataBaseIds, "dataQuery", false);

            // If building the selector throws, the error is only traced and DataSourceSelector
            // stays null, which keeps CanRunQuery false.
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                try
                {
                    this.DataSourceSelector = new DataSourceSelectorViewModel(this.dataSourceSelectorModel, this.Items) { IsEnabled = true };
                    if (this.LocalDataQueryVm != null)
                    {
                        this.LocalDataQueryVm.DataSourceSelectorViewModel = this.DataSourceSelector;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Failed to init DataSourceSelector:" + e.ToString());
                }
            });

            if (this.DataSourceSelector != null && this.DataSourceSelector.ZoomOutCommand.CanExecute(null))
            {
                this.DataSourceSelector.ZoomOutCommand.Execute(null);
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // On close, both initialization handlers are detached, so an initialization that
            // finishes later does not call back into a closed screen.
            if (close)
            {
                this.archiveDatabaseService.InitializationComplete -= this.OnServiceInitializationComplete;
                if (this.manager != null)
                {
                    this.manager.InitializationComplete -= this.OnManagerInitializationComplete;
                }
            }

            base.OnDeactivate(close);
        }

        /// <summary>
        /// Apply changes to db command.
        /// </summary>
        public ICommand ApplySelectedDbChangesCommand
        {
            get { return this.applySelectedDbChangesCommand ?? (this.applySelectedDbChangesCommand = new RelayCommand(param => this.ApplySelectedDbChanges(), param => this.CanApplySelectedDbChanges())); }
        }

        /// <summary>
        /// The flag is cleared first, then SaveChanges pushes the database ids to the service. The
        /// old selector is disposed and cleared before InitializeSelector assigns a new one, and
        /// that assignment raises the change notification.
        /// </summary>
        private void ApplySelectedDbChanges()
        {
            this.databasesChanged = false;

            // Save changes and update db selector view model
            this.SaveChanges();

            //dispose then reset the data source selector with new values
            this.DataSourceSelector?.Dispose();
            this.DataSourceSelector = null;

            this.InitializeSelector();
        }

        public bool CanApplySelectedDbChanges()
        {
            return this.databasesChanged;
        }

        public ICommand RunQueryCommand
        {
            get
            {
                // A new command object is created on every read of this property.
                return new AsyncDelegateCommand(this.RunQueryAsync, this.CanRunQuery);
            }
        }

        /// <summary>
        /// Needs a built selector, a query, at least one item in the configuration view model, and
        /// the query's own CanRun.
        /// </summary>
        public bool CanRunQuery()
        {
            return this.DataSourceSelector != null &&
                   this.selectedDataQuery != null &&
                   this.localDataQueryVm.Items.Any() &&
                   this.selectedDataQuery.CanRun();
        }

        /// <summary>
        /// The selector config and the query edits are saved before the check, so the query runs
        /// with the committed settings; the run uses the selector model's start and end rather than
        /// QueryStartUtc and QueryEndUtc.
        /// </summary>
        private async Task RunQueryAsync()
        {
            if (this.DataSourceSelector != null)
            {
                this.DataSourceSelector.SaveConfig();
            }

            this.localDataQueryVm.SaveChanges();

            if (!this.CanRunQuery())
            {
                // Technically some UI element should not have let us get here.
                return;
            }

            using (var cancellationTokenSource = new CancellationTokenSource())
            {

                this.Results = null;
                var cancellationToken = cancellationTokenSource.Token;
                var cancelCommand = new CancelCommand(cancellationTokenSource);
                var progressVM = new ProgressDialogViewModel(cancellationToken, cancelCommand) { DisplayName = "Start Query" };
                // The progress window is shown non-modally, owned by the main window; its cancel
                // command cancels the token passed to the query.
                IoC.Get<IWindowManager>().ShowWindow(progressVM, null, new Dictionary<string, object> { { "Owner", Application.Current.MainWindow }, { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize } });
                try
                {
                    // The results panel is shown before the query runs and stays shown even if the
                    // query fails, with Results left null.
                    this.ShowQueryResults = true;

                    IDataQueryResults dataQueryResults = null;

                    // TimeSeries output runs the plain query; every other output type runs the
                    // roll-up query.
                    if (this.selectedDataQuery.OutputType == OutputType.TimeSeries)
                    {
                        dataQueryResults = await this.selectedDataQuery.RunQueryAsync(this.archiveDatabaseService, this.dataSourceSelectorModel.SelectedStart, this.dataSourceSelectorModel.SelectedEnd, progressVM.Progress, cancellationToken);
                    }
                    else
                    {
                        dataQueryResults = await this.selectedDataQuery.RunRollUpQueryAsync(this.archiveDatabaseService, this.dataSourceSelectorModel.SelectedStart, this.dataSourceSelectorModel.SelectedEnd, progressVM.Progress, cancellationToken);
                    }

                    progressVM.Progress.Report("Completed Query and Interpolation - Start Formatting");

                    try
                    {
                        this.Results = new DataQueryResultsViewModel(dataQueryResults);
                        this.Results.PopulateRows();
                    }
                    catch (Exception e)
                    {
                        // A failure while building or populating the results view model is only
                        // traced, and no message box is shown for it.
                        Trace.WriteLine("Query error: " + e.Message);
                    }

                    progressVM.Progress.Report("Formatting Complete");
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.GetBaseException().Message + e.GetBaseException().StackTrace);
                    MessageBox.Show(e.GetBaseException().Message, "Error Executing Query", ElleVo.Framework.MessageBoxButton.OK, Framework.MessageBoxImage.Error);
                }
                finally
                {
                    // The progress window is closed on success, failure and cancellation alike,
                    // before the token source is disposed.
                    progressVM.TryClose();
                }
            }
        }

        public ICommand CloseQueryResultsCommand
        {
            get
            {
                return new DelegateCommand(this.CloseQueryResults);
            }
        }

        /// <summary>
        /// Only hides the results panel; Results keeps its value until the next run clears it.
        /// </summary>
        private void CloseQueryResults()
        {
            this.ShowQueryResults = false;
        }

        public ICommand ImportCommand
        {
            get
            {
                return this.importCommand ??
                       (this.importCommand = new RelayCommand(param => this.Import(), param => this.CanImport()));
            }
        }

        private void Import()
        {
            try
            {
                var dialog = new OpenFileDialog { Filter = this.filter };
                if (dialog.ShowDialog() == true)
                {
                    // Loading and validation happen before anything is copied, so a file that
                    // fails to load leaves the current query unchanged and shows an error box
                    // instead.
                    var newQuery = DataQueryPersistence.Import(dialog.FileName);
                   
                    // work around: can't just reset the query because the service holds a reference to it so just update values
                    this.localDataQuery.CopyFrom(newQuery);

                    //refresh Local Query View Model
                    this.localDataQueryVm.RevertChanges();
                }
            }
            catch (Exception ex)
            {
                Framework.MessageBox.Show("Error importing data query settings: " + ex.Message, "Error", ElleVo.Framework.MessageBoxButton.OK, Framework.MessageBoxImage.Error, ElleVo.Framework.MessageBoxButton.OK);
            }
        }

        private bool CanImport()
        {
            return true;
        }

        public ICommand ExportCommand
        {
            get
            {
                return this.exportCommand ??
                       (this.exportCommand = new RelayCommand(param => this.Export(), param => this.CanExport()));
            }
        }

        private void Export()
        {
            try
            {
                var dialog = new SaveFileDialog { AddExtension = true, Filter = this.filter };
                if (dialog.ShowDialog() == true)
                {
                    if (!string.IsNullOrWhiteSpace(dialog.FileName))
                    {
                        // Writes localDataQuery as it stands; the configuration view model's
                        // SaveChanges is not called first.
                        DataQueryPersistence.Export(this.localDataQuery, dialog.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                Framework.MessageBox.Show("Error exporting data query setttings: " + ex.Message, "Error", ElleVo.Framework.MessageBoxButton.OK, Framework.MessageBoxImage.Error, ElleVo.Framework.MessageBoxButton.OK);
            }
        }

        private bool CanExport()
        {
            return true;
        }

        /// <summary>
        /// A change in the database selection alone (databasesChanged) does not count here; only
        /// selector changes and query edits do.
        /// </summary>
        public override bool HasChanges()
        {
            if (this.dataSelectedChanged)
            {
                return true;
            }

            return this.LocalDataQueryVm.HasChanges();
        }

        public override void SaveChanges()
        {
            // The service's database list is rebuilt from selectedDataBaseIds, then the selector
            // config and the query edits are saved.
            this.dataQueryService.ClearDatabases();
            foreach (var selectedDataBaseId in this.selectedDataBaseIds)
            {
                this.dataQueryService.AddDatabase(selectedDataBaseId);
            }

            if (this.DataSourceSelector != null)
            {
                this.DataSourceSelector.SaveConfig();
            }
            this.dataSelectedChanged = false;

            this.localDataQueryVm.SaveChanges();
        }

        /// <summary>
        /// Only the selector flag and the query edits are reverted; the database selection and the
        /// selector's own state stay as they are.
        /// </summary>
        public override void RevertChanges()
        {
            this.dataSelectedChanged = false;
            this.localDataQueryVm.RevertChanges();
        }
    }
}
