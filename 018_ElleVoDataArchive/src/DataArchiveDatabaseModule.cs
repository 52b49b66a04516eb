/*
 * Plugs a data archive database into the host application, and exposes a separate monitoring
 * module that follows whether that database is loaded. On load, the database module builds an
 * archive database service and wires it to a text item, a query scheduler, two gRPC services and
 * explorer entries. All of these share the one archive service instance. It also hands itself to
 * the monitoring module, which raises load and unload events and offers a ribbon button for an
 * archive monitoring tool window. Unloading detaches from the monitoring module, stops schedules
 * and removes the explorer entries.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Configuration.License;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.Models;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DataArchive.Query.ViewModels;
using ElleVo.DataArchive.RemoteControl.Server;
using ElleVo.DataArchive.ViewModels;
using ElleVo.DatabaseConnection;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Threading;

using Action = System.Action;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Modules.Explorer.Models;
using ElleVo.RemoteControl;
using ElleVo.Geodetics;
using System.Xml.Linq;
using ElleVo.Configuration;

namespace ElleVo.DataArchive
{
    [Export(typeof(DataArchiveDatabaseModule))]
    public class DataArchiveDatabaseModule : DatabaseModule
    {
        /// <summary>
        /// Created anew on every OnLoadAsync, and shared by the scheduler, the remote services, the
        /// text item and every view model this module builds.
        /// </summary>
        IArchiveDatabaseService archiveDatabaseService;

        [Import]
        private IAppConfiguration appConfiguration;

        ExplorerItem projectDatabasesItem;
        ExplorerItem dataRecordingItem;

        [Import]
        GrpcServer server;

        [Import]
        IDataQueryService dataQueryService;

        /// <summary>
        /// Stays null when no text item service was imported, which is why OnLoadAsync uses a
        /// null-conditional call on it.
        /// </summary>
        ArchiveDatabaseServiceTextItem dataArchiveServiceText;

        [Import]
        ITextItemService textItemService;

        [Import]
        IDatabaseServiceFactory databaseServiceFactory;

        [Import]
        DataArchiveMonitoringModule dataArchiveMonitoringModule;

        IQuerySchedulerService querySchedulerService;

        public override LoadModes SupportedModes => LoadModes.Replay | LoadModes.Facility;

        public override Guid Id => new Guid("D1252928-43EC-421A-8DB4-354BE9D9E7E9");

        public override string Name => "Data Archive";

        public override string Description => "Data Archive Database Module";

        /// <summary>
        /// Registers the text item before the archive service exists; OnLoadAsync links the service
        /// to it afterwards.
        /// </summary>
        public override Task OnLoadingAsync()
        {
            if (textItemService != null)
            {
                dataArchiveServiceText = new ArchiveDatabaseServiceTextItem();
                textItemService.Add(dataArchiveServiceText);
            }

            return Task.CompletedTask;
        }

        protected override async Task OnLoadAsync()
        {
            archiveDatabaseService = databaseServiceFactory.CreateArchiveDatabaseService("Archive", Replay, Id);
            // The connection provider is set before InitializeAsync, so initialization can already
            // use the connection.
            await archiveDatabaseService.SetConnectionProviderAsync(ConnectionProvider);
            await archiveDatabaseService.InitializeAsync();
            dataArchiveServiceText?.WithArchiveDatabaseService(archiveDatabaseService);

            // Ready is raised once the service is initialized, before the monitoring module, the
            // schedules and the gRPC services are set up.
            NotifyReady();

            if (dataArchiveMonitoringModule != null)
                dataArchiveMonitoringModule.SetDatabaseModule(this);

            // A fresh scheduler is built on each load from the configuration it reads itself, and
            // its schedules are started at once.
            querySchedulerService = new QuerySchedulerService(archiveDatabaseService);
            querySchedulerService.LoadConfig();
            
            await querySchedulerService.StartSchedules();

            // Both remote services are bound to the same archive service, and each is registered
            // under its implementation type.
            var serviceDefinition = ElleVo.RemoteControl.GrpcDataArchive.RemoteDataArchive.BindService(new RemoteArchiveServerImpl(archiveDatabaseService));
            await server.RegisterServiceAsync(typeof(RemoteArchiveServerImpl), serviceDefinition);

            var dataQueryDefinition = ElleVo.RemoteControl.GrpcDataQuery.RemoteDataQuery.BindService(new RemoteDataQueryImpl(archiveDatabaseService, ConnectionProvider, appConfiguration.AppFeatures));
            await server.RegisterServiceAsync(typeof(RemoteDataQueryImpl), dataQueryDefinition);
        }

        protected override void OnLoadWorkspace()
        {
            // The lambda reads the archiveDatabaseService field when it is invoked, not when the
            // item is created.
            projectDatabasesItem = new ExplorerItem("Project Databases", () => new DatabaseCollectionViewModel(archiveDatabaseService, ConnectionProvider)) { Priority = 100 };
            DatabaseExplorerItem.Add(projectDatabasesItem);

            // In replay mode only the project database list is offered; recording, query and
            // scheduler entries are added only for facility use.
            if (!Replay)
            {
                dataRecordingItem = new ExplorerItem("Data Recording", () => new DataArchiveSelectionViewModel(archiveDatabaseService)) { Priority = 200 };
                DatabaseExplorerItem.Add(dataRecordingItem);

                dataQueryService.Load();
                
                // Both child items live under Data Recording, so they are removed together with it
                // on unload.
                dataRecordingItem.Add(new ExplorerItem("Data Query", () => new DataQueryViewModel(archiveDatabaseService, dataQueryService, DatabaseConnection.ConnectionProperties)));
                dataRecordingItem.Add(new ExplorerItem("Query Scheduler", () => new QuerySchedulerServiceViewModel(querySchedulerService)));
            }
        }

        /// <summary>
        /// Gives callers a control view model bound to the current archive service, which is null
        /// before the first load.
        /// </summary>
        internal DataArchiveBasicControlViewModel CreateDataArchiveSelectionVM()
        {
            return new DataArchiveBasicControlViewModel(archiveDatabaseService);
        }

        protected override void OnUnload()
        {
            if (dataArchiveMonitoringModule != null)
                dataArchiveMonitoringModule.SetDatabaseModule(null);

            // The schedules started by OnLoadAsync stop here; the next load starts a new scheduler.
            if (querySchedulerService != null)
            {
                foreach (var schedule in querySchedulerService.Items)
                    schedule.Stop();
            }

            if (textItemService != null)
            {
                textItemService.Remove(dataArchiveServiceText);
                // dataArchiveServiceText is non-null here, because OnLoadingAsync creates it
                // whenever textItemService is present.
                dataArchiveServiceText.Cleanup();
            }

            if (projectDatabasesItem != null)
            {
                DatabaseExplorerItem.Remove(projectDatabasesItem);
                // Nulling the field lets a repeated unload skip the removal.
                projectDatabasesItem = null;
            }

            if (dataRecordingItem != null)
            {
                DatabaseExplorerItem.Remove(dataRecordingItem);
                // The child items are cleared so the Data Query and Query Scheduler entries are
                // released as well.
                dataRecordingItem.Children.Clear();

                dataRecordingItem = null;
            }
        }

        /// <summary>
        /// Raised with null event args, not EventArgs.Empty.
        /// </summary>
        public event EventHandler Ready;

        protected void NotifyReady()
        {
            Ready?.Invoke(this, null);
        }
    }

    /// <summary>
    /// Exported both as a module and under its own type, so the database module can import this
    /// instance.
    /// </summary>
    [Export(typeof(IModule))]
    [ModuleMetadata(150, null)]
    [Export(typeof(DataArchiveMonitoringModule))]
    public class DataArchiveMonitoringModule : ModuleBase, ILayoutItemFactory
    {
        DataArchiveDatabaseModule dbModule;

        DataArchiveMonitoringModule()
        {
        }

        /// <summary>
        /// The previous value is not compared, so two calls with a non-null module raise
        /// DatabaseModuleLoaded twice.
        /// </summary>
        public void SetDatabaseModule(DataArchiveDatabaseModule dbModule)
        {
            this.dbModule = dbModule;

            if (dbModule != null)
            {
                DatabaseModuleLoaded?.Invoke(this, EventArgs.Empty);
            }     
            else
            {
                DatabaseModuleUnloaded?.Invoke(this, EventArgs.Empty);
            }     
        }

        public event EventHandler<EventArgs> DatabaseModuleLoaded;
        public event EventHandler<EventArgs> DatabaseModuleUnloaded;

        /// <summary>
        /// Null until the database module has loaded, and again after it unloads.
        /// </summary>
        public DataArchiveDatabaseModule DbModule => dbModule;

        public override void Initialize()
        {
            base.Initialize();

            // Without a ribbon, no button is added, and the tool can then only be restored through
            // CreateLayoutItem.
            if (Ribbon != null)
            {
                var imageSource = new IconAdd().GetImageSource();

                var viewGroup = Ribbon.FindOrCreateGroup(LocalizedResources.Strings.View, LocalizedResources.Strings.WindowsGroup, 0);
                viewGroup.ControlDataCollection.Add(new ButtonData()
                {
                    Label = "Archive Monitoring",
                    Command = new DelegateResultCommand(ViewDataMonitoring, CanViewDataMonitoring),
                    ToolTipTitle = "Archive Monitoring",
                    ToolTipDescription = "Open a window to show the status of data archiving",
                    SmallImageSource = imageSource,
                    ToolTipImageSource = imageSource,
                    KeyTip = "A"
                });
            }
        }

        /// <summary>
        /// Each press creates a new tool view model that is given this module, so it can reach
        /// DbModule and its events.
        /// </summary>
        IEnumerable<IResult> ViewDataMonitoring()
        {
            yield return Show.Tool(new DataArchiveControlToolViewModel(this));
        }

        bool CanViewDataMonitoring()
        {
            // The command is always enabled, even while no database module is set.
            return true;
        }

        /// <summary>
        /// Rebuilds the monitoring tool for a saved layout; contentId is ignored and any other type
        /// yields null.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(DataArchiveControlToolViewModel)) return new DataArchiveControlToolViewModel(this);

            return null;
        }
    }
}
