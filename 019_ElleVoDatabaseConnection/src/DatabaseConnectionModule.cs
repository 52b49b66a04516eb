/*
 * Connects the host application to a database and drives the database modules that depend on it.
 * Loading filters the imported modules to those that support the current replay or runtime mode,
 * reads the connection settings from an XML file, and runs each module's pre-load hook in the
 * background. Load waits for that work and then starts a second task that initializes the
 * connection and loads the enabled modules. LoadWorkspace then lets the loaded modules add their
 * items under the explorer node and the menu, on the UI context. Later connection events save the
 * settings or load and unload the modules, and the dbModulesLoaded flag stops either step from
 * running twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.DatabaseConnection.Interfaces;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DatabaseConnection.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;
using ElleVo.ResourceLibrary.fa;

namespace ElleVo.DatabaseConnection
{
    [Export(typeof(IModule))]
    [Export(typeof(IDatabaseManagementVMProvider))]
    [ModuleMetadata(400, null)]
    [Export(typeof(DatabaseConnectionModule))]
    public class DatabaseConnectionModule : ModuleBase, IDatabaseManagementVMProvider
    {
        /// <summary>
        /// Combined with Config.LocalConfigProjectFolder in ConfigFilePath.
        /// </summary>
        internal const string ConfigFileName = "DatabaseConnection.xml";

        /// <summary>
        /// Created fresh in OnLoadingAsync and set to null in Unload; every view model built here
        /// shares this instance.
        /// </summary>
        private ElleVo.DatabaseConnection.Models.DatabaseConnection databaseConnection;
        [ImportMany]
        private List<IDatabaseModule> databaseModules = new List<IDatabaseModule>();
        /// <summary>
        /// Created once in Load and handed to each module's LoadWorkspace as the parent node.
        /// </summary>
        private ExplorerItem databaseExplorerItem;
        private MenuItem databaseMenuItem;
        /// <summary>
        /// Set after LoadDatabaseModulesAsync completes and cleared by UnloadDatabaseModules, so
        /// repeated loads or unloads return early; LoadWorkspaceEx also checks it.
        /// </summary>
        private bool dbModulesLoaded;
        /// <summary>
        /// Started in Loading and waited on in Load, so Loading must run before Load.
        /// </summary>
        private Task _loadingTask;
        /// <summary>
        /// Consumed once by LoadWorkspace, which clears it so a second call does nothing.
        /// </summary>
        private Task _loadTask;

        private DatabaseConnectionModule()
        {
        }

        #region IXSerializable
        /// <summary>
        /// Writes a root element with Version "1.1" that holds the connection element and one
        /// Module element per current module; FromXElement reads the same layout.
        /// </summary>
        private XElement ToXElement(XName name)
       {
            var elem = new XElement(name, new XAttribute("Version", "1.1"));
            elem.Add(databaseConnection.ToXElement("DatabaseConnection"));
            elem.Add(GetDatabaseModulesElement());

            return elem;
        }

        private void FromXElement(XElement element)
        {
            if (element == null) return;

            // Version "1.0" files keep the connection settings directly on the root and have no
            // module section.
            if (element.Attribute("Version").Value == "1.0")
            {
                // Earlier versions
                databaseConnection.FromXElement(element);
            }
            else
            {
                databaseConnection.FromXElement(element.Element("DatabaseConnection"));
                // A missing DatabaseModules element is skipped, so only the connection settings
                // are restored.
                ParseDatabaseModulesElement(element.Element("DatabaseModules"));
            }
        }
        #endregion

        /// <summary>
        /// Only modules still in the trimmed list are written, so saved settings for modules
        /// dropped by mode filtering are not kept on the next save.
        /// </summary>
        private XElement GetDatabaseModulesElement()
        {
            var xElement = new XElement("DatabaseModules");

            foreach (var databaseModule in databaseModules)
            {
                xElement.Add(databaseModule.ToXElement("Module"));
            }

            return xElement;
        }

        private void ParseDatabaseModulesElement(XElement dbElement)
        {
            if (dbElement == null) return;

            foreach (var mdEl in dbElement.Elements("Module"))
            {
                // Module elements are matched by their Id attribute; an Id with no matching module
                // is ignored.
                Guid id = (Guid) mdEl.Attribute("Id");
                IDatabaseModule module = databaseModules.FirstOrDefault(s => s.Id == id);
                if (module != null)
                    module.FromXElement(mdEl);
            }
        }

        private string ConfigFilePath
        {
            get { return System.IO.Path.Combine(Config.LocalConfigProjectFolder, ConfigFileName); }
        }

        /// <summary>
        /// Failures are only traced, so a configuration change that cannot be written is lost while
        /// the application keeps running.
        /// </summary>
        private void SaveConfig()
        {
            try
            {
                XDocumentHelper.SaveDocument(ConfigFilePath, new XComment("4D Nav Database Connection"),
                                            ToXElement("DatabaseConnection"));
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to save database connection config file: {0}", e.Message));
            }
        }

        /// <summary>
        /// Errors are traced rather than rethrown, so loading continues with whatever values the
        /// connection already has.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                XDocumentHelper.LoadDocument(ConfigFilePath, "DatabaseConnection", FromXElement);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to load database connection config file: {0}",
                                                               e.Message));
            }
        }

        #region ModuleBase Implementation
        /// <summary>
        /// The Setup entry is enabled only for administrators through CanConfigureConnection; First
        /// throws if the menu has no Setup header.
        /// </summary>
        public override void Initialize()
        {
            AddDatabaseExplorerItem();

            if (Menu == null)
                return;

            // Server connection menus
            databaseMenuItem = new MenuItem("Database Connection")
            {
                new MenuItem("Setup", ConfigureConnection, CanConfigureConnection)
            };

            // add database connection menus to the Setup menu
            Menu.First(s => s.Header == Framework.LocalizedResources.Strings.SetupMenu).Add(databaseMenuItem);
        }

        /// <summary>
        /// Hooks the database node under the explorer entry whose display name equals the localized
        /// Data string; it does nothing without an explorer or that entry.
        /// </summary>
        private void AddDatabaseExplorerItem()
        {
            if (Explorer == null)
                return;

            var parent = Explorer.FirstOrDefault(x => x.DisplayName == Framework.LocalizedResources.Strings.Data);
            if (parent == null)
                return;

            parent.Add(databaseExplorerItem);
        }

        public override void Loading()
        {
            _loadingTask = Task.Run(OnLoadingAsync);
            base.Loading();
        }

        private async Task OnLoadingAsync()
        {
            // A module is removed for good unless its SupportedModes includes the required flag;
            // for example, a Runtime-only module is dropped in a replay session.
            var requiredLoadFlag = Replay ? LoadModes.Replay : LoadModes.Runtime;
            databaseModules.RemoveAll(
                                 i => !i.SupportedModes.HasFlag(requiredLoadFlag));

            // Created before LoadConfig, because FromXElement writes into this instance.
            databaseConnection = new ElleVo.DatabaseConnection.Models.DatabaseConnection();

            LoadConfig();

            if (databaseConnection.IsEnabled)
            {
                // Hooks run one after another; an exception from one module is traced and the
                // remaining modules still run.
                foreach (var databaseModule in databaseModules)
                {
                    try
                    {
                        await databaseModule.OnLoadingAsync();
                    }
                    catch (Exception exc)
                    {
                        System.Diagnostics.Trace.WriteLine("Exception OnLoading database modules: " + exc.GetBaseException().Message);
                    }
                }
            }
        }

        public override void Load()
        {
            // The node opens CreateConnectionViewModel and is created only once, even across
            // repeated Load calls.
            if (databaseExplorerItem == null)
                databaseExplorerItem = new ExplorerItem(LocalizedResources.Strings.DatabaseServices, CreateConnectionViewModel)
                    .WithImageSource(ImageAwesome.CreateImageSource(FontAwesomeIcon.Database, Brushes.White, 32d));


            // Blocks the caller until the pre-load work has finished, so the connection and its
            // settings exist before LoadAsync reads them.
            _loadingTask.Wait();

            _loadTask = Task.Run(LoadAsync);
        }

        /// <summary>
        /// Passes only the modules that are DatabaseModule instances, together with a new
        /// SqlServerManager and the supervisor flag; ConfigureConnection builds the same view
        /// model.
        /// </summary>
        public DatabaseConnectionViewModel CreateConnectionViewModel()
        {
            return new DatabaseConnectionViewModel(databaseConnection,
                                                   new Common.Sql.SqlServerManager(), Security.IsSupervisor,  databaseModules.OfType<DatabaseModule>().ToList())
            {
                DialogButtons = DialogButtons.OkCancel
            };
        }

        private async Task LoadAsync()
        {
            // The connection is initialized only when it is enabled and has a non-blank server
            // name, and modules load only if it reports ready afterwards.
            if (databaseConnection.IsEnabled &&
                !string.IsNullOrWhiteSpace(databaseConnection.ConnectionProperties.ServerName))
            {
                await databaseConnection.InitializeAsync();

                if (databaseConnection.IsConnectionReady)
                {
                    try
                    {
                        await LoadDatabaseModulesAsync(Replay);
                    }
                    catch (Exception exc)
                    {
                        Trace.WriteLine(string.Format("Exception loading database modules: {0}", exc.GetBaseException().Message));
                    }
                }
            }

            // These handlers are attached whether or not the first attempt ran, so a later
            // readiness change can still load the modules; a change raised during InitializeAsync
            // does not start a second load.
            databaseConnection.ConfigChanged += OnDatabaseConnectionConfigChanged;
            databaseConnection.ReadyChanged += OnDatabaseConnectionReadyChanged;
        }

        public override void OnLoaded()
        {
        }

        public override void LoadWorkspace()
        {
            if (_loadTask != null)
            {
                // The continuation runs LoadWorkspaceEx on the UI synchronization context after
                // LoadAsync has finished, whether or not it failed.
                _loadTask.ContinueWith(t =>
                {
                    LoadWorkspaceEx();
                }, TaskScheduler.FromCurrentSynchronizationContext());
                _loadTask = null;
            }
        }

        private void LoadWorkspaceEx()
        {
            // Without loaded modules there is nothing to add to the workspace.
            if (dbModulesLoaded == false) return;

            var requiredLoadFlag = Replay ? LoadModes.Replay : LoadModes.Runtime;

            foreach (var databaseModule in databaseModules)
            {
                // Skips modules that are disabled, do not support the mode, or did not report
                // IsLoaded; a failing module is traced and the others continue.
                if (CanLoadWorkSpace(databaseModule, requiredLoadFlag))
                {
                    try
                    {
                        databaseModule.LoadWorkspace(databaseExplorerItem, databaseMenuItem);
                    }
                    catch (Exception exc)
                    {
                        Trace.WriteLine(string.Format("Failed to load workspace for {0}, Error:  {1}", databaseModule, exc.Message));
                        System.Exception baseException = exc.GetBaseException();
                        Trace.WriteLine(string.Format("BaseException {0}, Error:", baseException.Message));
                    }
                }
            }
        }

        private bool CanLoadModule(IDatabaseModule databaseModule, LoadModes requiredLoadFlag)
        {
            // HasFlag accepts combined values, so a module with Runtime and Replay passes in
            // either mode if it is enabled.
            return databaseModule.SupportedModes.HasFlag(requiredLoadFlag) && databaseModule.IsEnabled;
        }

        private bool CanLoadWorkSpace(IDatabaseModule databaseModule, LoadModes requiredLoadFlag)
        {
            return CanLoadModule(databaseModule, requiredLoadFlag) && databaseModule.IsLoaded;
        }

        public override void Unload()
        {
            // Modules are unloaded before the handlers are detached and the connection is dropped.
            UnloadDatabaseModules();

            databaseConnection.ConfigChanged -= OnDatabaseConnectionConfigChanged;
            databaseConnection.ReadyChanged -= OnDatabaseConnectionReadyChanged;
            databaseConnection = null;
        }

        #endregion

        private void OnDatabaseConnectionConfigChanged(object sender, EventArgs e)
        {
            SaveConfig();
        }

        /// <summary>
        /// Both the flag and readiness must be true to load; any other combination unloads the
        /// modules that are loaded.
        /// </summary>
        private void OnDatabaseConnectionReadyChanged(object sender, bool e)
        {
            if (databaseConnection.IsEnabled && databaseConnection.IsConnectionReady)
            {
                // Loading runs on the thread pool, and the workspace is then updated on the UI
                // context; LoadWorkspaceEx returns early if the load did not set the flag.
                Task.Run(() => LoadDatabaseModulesAsync(Replay)).ContinueWith(t =>
                                                                                  {
                                                                                      LoadWorkspaceEx();
                                                                                  }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
                UnloadDatabaseModules();
        }

        private async Task LoadDatabaseModulesAsync(bool replay)
        {
            if (dbModulesLoaded) return;

            Trace.WriteLine("Loading database modules...");

            var requiredLoadFlag = replay ? LoadModes.Replay : LoadModes.Runtime;

            // Each module gets its own task list, so modules load one at a time in list order.
            foreach (IDatabaseModule databaseModule in databaseModules)
            {
                List<Task> tasks = new List<Task>();
                if (CanLoadModule(databaseModule, requiredLoadFlag))
                {
                    tasks.Add(LoadModule(databaseModule));
                }
                await Task.WhenAll(tasks);
            }

            Trace.WriteLine("Database modules loaded");
            // Set even when some modules failed, because LoadModule catches their errors; for
            // example, if the second of three modules throws, it records a LoadingError and the
            // third still loads.
            dbModulesLoaded = true;
        }

        /// <summary>
        /// Both catch branches trace the failure, store the innermost exception message in
        /// LoadingError and call NotifyLoadingError instead of rethrowing.
        /// </summary>
        private async Task LoadModule(IDatabaseModule databaseModule)
        {
            try
            {
                await databaseModule.LoadAsync(databaseConnection);
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                IsUsingLocalDb();
                Trace.WriteLine(string.Format("Failed to load {0} {1}, Error:", databaseModule, e.Message));
                System.Exception baseException = e.GetBaseException();
                Trace.WriteLine(string.Format("BaseException {0}, Error:", baseException.Message));
                databaseModule.LoadingError = baseException.Message;
                databaseModule.NotifyLoadingError();
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("Failed to load {0} {1}, Error:", databaseModule, exc.Message));
                System.Exception baseException = exc.GetBaseException();
                Trace.WriteLine(string.Format("BaseException {0}, Error:", baseException.Message));
                databaseModule.LoadingError = baseException.Message;
                databaseModule.NotifyLoadingError();
            }
        }

        private bool IsUsingLocalDb()
        {
            // A case-insensitive substring check, so any server name containing "LocalDB" in any
            // casing matches.
            return databaseConnection.ConnectionProperties.ServerName != null && databaseConnection.ConnectionProperties.ServerName.ToLowerInvariant().Contains("localdb");
        }

        private void UnloadDatabaseModules()
        {
            if (dbModulesLoaded == false) return;

            Trace.WriteLine("Unloading database modules...");

            // Every remaining module is unloaded, regardless of IsEnabled or IsLoaded.
            foreach (var databaseModule in databaseModules)
            {
                databaseModule.Unload();
            }

            Trace.WriteLine("Database modules unloaded");
            dbModulesLoaded = false;
        }

        /// <summary>
        /// A Caliburn coroutine whose single result shows the connection dialog, owned by the main
        /// window, with no resizing and no taskbar entry.
        /// </summary>
        private IEnumerable<IResult> ConfigureConnection()
        {
            var dbVm = new DatabaseConnectionViewModel(databaseConnection,
                                                           new Common.Sql.SqlServerManager(), Security.IsSupervisor, databaseModules.OfType<DatabaseModule>().ToList())
            {
                DialogButtons = DialogButtons.OkCancel
            };


            yield return Show.ScreenDialog(dbVm, null, new Dictionary<string, object>() {
                { "ShowInTaskbar", false },
                { "ResizeMode", System.Windows.ResizeMode.NoResize },
                { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight },
                { "Owner", System.Windows.Application.Current.MainWindow } });


        }

        private bool CanConfigureConnection()
        {
            return Security.IsAdministrator;
        }
    }
}
