/*
 * Manages the set of quick fixes and the events database they share. Load ties CanTakeFix to
 * application activation, finds or creates the "Events" database, reads the fix list from
 * QuickFixes.xml, loads each fix and then raises LoadedEvent; Unload detaches the handlers and
 * unloads the fixes. Adding a fix, removing one or a ConfigChanged from any fix rewrites the XML
 * file. The query methods open a short-lived DataArchiveContext on the events database to read
 * sessions, data sources, observation types and fix sources, or to rename a session.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Sql;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DatabaseConnection.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace ElleVo.DataArchive.QuickFix.Models
{
    [Export(typeof(QuickFixManager))]
    internal class QuickFixManager : IXSerializable, IQuickFixManager, IDataManager, IQuickFixControl, IQuickFixDataProvider
    {
        internal const string ConfigFileName = "QuickFixes.xml";

        private OnDemandDatabase eventDatabase;
        private IConnectionProvider connectionProvider;
        private List<Models.QuickFix> quickFixes;

        [Import]
        IDatabaseServiceFactory databaseServiceFactory;
        IOnDemandDatabaseService databaseService;

        [ImportMany]
        private List<IAcceptPosition> positionOutputHandlers = new List<IAcceptPosition>();

        public bool Loaded
        {
            get;
            private set;
        }

        /// <summary>
        /// True while the application window is active. Load sets it, and the Activated and
        /// Deactivated handlers keep it current after that.
        /// </summary>
        public bool CanTakeFix { get; private set; }

        public IEnumerable<Models.QuickFix> QuickFixes => quickFixes;

        public event EventHandler LoadedEvent;

        private void OnApplicationActivated(object sender, EventArgs e)
        {
            CanTakeFix = true;
        }

        private void OnApplicationDeactivated(object sender, EventArgs e)
        {
            CanTakeFix = false;
        }

        public async void Load(IConnectionProvider connectionProvider)
        {
            CanTakeFix = true;
            Application.Current.Activated += OnApplicationActivated;
            Application.Current.Deactivated += OnApplicationDeactivated;

            // The list must exist before LoadConfig runs, because FromXElement appends each fix it
            // reads to this list.
            quickFixes = new List<Models.QuickFix>();

            this.connectionProvider = connectionProvider;
            // Awaited before LoadConfig so that eventDatabase is already set when FromXElement
            // passes it to each new QuickFix.
            await SetupEventDatabase(connectionProvider);

            LoadConfig();
                        
            // load fixes
            foreach (var fix in quickFixes)
            {
                fix.Load();
            }

            // Set only after every fix has loaded, just before LoadedEvent fires with null event
            // args.
            Loaded = true;

            LoadedEvent?.Invoke(this, null);
        }

        public void Unload()
        {
            Application.Current.Activated -= OnApplicationActivated;
            Application.Current.Deactivated -= OnApplicationDeactivated;

            // unload fixes
            if (quickFixes != null)
            {
                foreach (var fix in quickFixes)
                {
                    fix.Unload();
                }
            }
        }

        /// <summary>
        /// The key and modifier keys are both stored in the new config, so the fix fires on that
        /// combination.
        /// </summary>
        public Models.QuickFix AddQuickFix(string name, Key key, ModifierKeys modifierKeys)
        {
            var quickFixConfig = new QuickFixConfig
            {
                Id = Guid.NewGuid(),
                Name = name,
                Key = key,
                ModifierKeys = modifierKeys
            };

            var quickFix = new Models.QuickFix(this, eventDatabase, connectionProvider, this.positionOutputHandlers);
            quickFix.UpdateConfig(quickFixConfig);
            quickFixes.Add(quickFix);

            quickFix.Load();

            // listen for any changes on the new fix
            quickFix.ConfigChanged += OnFixUpdated;

            // ConfigChanged is hooked only after UpdateConfig and Load, so changes those calls
            // raise don't reach OnFixUpdated. This call writes the file once, with the new fix
            // included.
            SaveConfig();

            return quickFix;
        }

        public void Remove(Models.QuickFix quickFix)
        {
            // The fix is unloaded before it leaves the list, and the save afterwards writes the
            // list without it.
            quickFix.Unload();

            quickFixes.Remove(quickFix);

            SaveConfig();
        }

        public IList<Session> GetSessions()
        {
            // Before Load has set up the events database, this returns an empty list instead of
            // querying. The other query methods use eventDatabase directly and need Load to have
            // finished.
            if (eventDatabase == null)
            {
                return new List<Session>();
            }
            using (var dataContext = DataArchiveContext.Create(connectionProvider, eventDatabase.DatabaseName))
            using (var dataService = new DataService(dataContext))
            {
                return dataService.GetSessions();
            }
        }

        public async Task UpdateQuickFixNameAsync(Session updatedSession)
        {
            using (var dataContext = DataArchiveContext.Create(connectionProvider, eventDatabase.DatabaseName))
            using (var dataService = new DataService(dataContext))
            {
                // Fetches every session and matches by Id in memory. Only Name and Description are
                // copied onto the tracked entity before saving, and an InvalidOperationException
                // is thrown when no session has that Id.
                var sessionFound = (await dataService.GetSessionsAsync()).FirstOrDefault(s => s.Id == updatedSession.Id);

                if (sessionFound == null)
                {
                    throw new InvalidOperationException("Session Id Not found in events database");
                }

                sessionFound.Name = updatedSession.Name;
                sessionFound.Description = updatedSession.Description;
                await dataService.SaveChangesAsync();
            }

          
        }

        public IList<DataSource> GetDataSources(Session session)
        {
            using (var dataContext = DataArchiveContext.Create(connectionProvider, eventDatabase.DatabaseName))
            using (var dataService = new DataService(dataContext))
            {
                return dataService.GetDataSources(session.Id);
            }
        }

        public IList<string> GetObservationTypes(Guid dataSourceId)
        {
            var observationTypes = new List<string>();

            using (var dataContext = DataArchiveContext.Create(connectionProvider, eventDatabase.DatabaseName))
            using (var dataService = new DataService(dataContext))
            {
                var dataSource = dataService.FindDataSource(dataSourceId);

                // An unknown Id leaves the result as an empty list.
                if (dataSource != null)
                {
                    // Gathers every row that shares this DataSourceId. The join to Sessions keeps
                    // only rows whose SessionId matches a session, and the join to
                    // ObservationTypes maps each row to a type name. Distinct then collapses
                    // repeats, so two rows of type "A" yield one "A".
                    var dataSources = dataContext.DataSources.Where(ds => ds.DataSourceId == dataSource.DataSourceId);
                    observationTypes.AddRange(dataSources.Join(dataContext.Sessions, ds => ds.SessionId, s => s.Id, (ds, s) => new { ds, s })
                            .Join(dataContext.ObservationTypes, h => h.ds.ObservationTypeId, o => o.Id, (h, o) => o.Name)
                            .Distinct());
                }
            }
            return observationTypes;
        }

        /// <summary>
        /// Falls back to 1 when no events database is set.
        /// </summary>
        public int DatabaseId => eventDatabase?.Id ?? 1;

        public string DatabaseName => eventDatabase == null ? string.Empty : eventDatabase.DatabaseName;

        public IConnectionProvider ConnectionProvider => connectionProvider;

        private async Task SetupEventDatabase(IConnectionProvider connectionProvider)
        {
            // get the database info from the db
            databaseService = databaseServiceFactory.CreateOnDemandDatabaseService("Events");

            // Failures from SetConnectionProviderAsync are swallowed, so setup goes on to the
            // lookup below even if the connection could not be set.
            try
            {
                await databaseService.SetConnectionProviderAsync(connectionProvider);
            }
            catch
            {
                // eat exception
            }

            eventDatabase = databaseService.GetOnDemandDatabase("Events");
            // When no database named "Events" exists, one is created. Its name is the project name
            // plus "-Events", passed through EnsureValidDbName.
            if (eventDatabase == null)
            {
                // create a database
                eventDatabase = await databaseService.CreateOnDemandDatabaseAsync("Events", "Event database", $"{Config.ProjectName}-Events".EnsureValidDbName());
            }            
        }

        /// <summary>
        /// Uses DatabaseId, so with no events database it asks for database 1.
        /// </summary>
        public IQueryableDataService CreateDataService() => databaseService.CreateDataService(DatabaseId);

        public bool ShowSessionNameInResult => true;

        #region IXSerializable Members

        private string ConfigFilePath => Path.Combine(Config.LocalConfigProjectFolder, ConfigFileName);

        public void Save()
        {
            SaveConfig();
        }

        private void OnFixUpdated(object sender, EventArgs e)
        {
            SaveConfig();
        }

        void SaveConfig(string filePath = null)
        {
            // With no path given, the file is QuickFixes.xml in the local project config folder.
            if (filePath == null)
                filePath = ConfigFilePath;

            // Save errors are only traced. Callers such as AddQuickFix and Remove carry on with
            // the in-memory list changed even when the file was not written.
            try
            {
                XDocumentHelper.SaveDocument(filePath, new XComment("Contoso Data Archive"), ToXElement("DataArchive"));
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Failed to save data archive config file: {e.Message}");
            }
        }

        void LoadConfig(string filePath = null)
        {
            if (filePath == null)
                filePath = ConfigFilePath;

            // Load errors are only traced. Load then continues with whatever fixes had been
            // appended before the failure, possibly none.
            try
            {
                XDocumentHelper.LoadDocument(filePath, "DataArchive", FromXElement);
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Failed to load data archive config file: {e.Message}");
            }
        }

        public XElement ToXElement(XName name)
        {
            // The root element carries Version 1.0 and one QuickFix child per fix, in list order.
            var elem = new XElement(name, new XAttribute("Version", "1.0"));
            foreach (var dac in quickFixes)
            {
                elem.Add(dac.ToXElement("QuickFix"));
            }
            return elem;
        }

        public void FromXElement(XElement element)
        {
            // A null element adds no fixes.
            if (element == null)
                return;

            var quickFixElements = element.Elements("QuickFix");
            foreach (var quickFixElement in quickFixElements)
            {
                if (quickFixElement.Attribute("Version")?.Value != "1.0")
                {
                    // Each fix read here gets the current events database and output handlers. It
                    // is then hooked to ConfigChanged so that later edits trigger a save.
                    var quickFix = new Models.QuickFix(this, eventDatabase, connectionProvider, this.positionOutputHandlers);
                    quickFix.FromXElement(quickFixElement);
                    quickFixes.Add(quickFix);

                    // listen for any changes on the new fix
                    quickFix.ConfigChanged += OnFixUpdated;
                }
            }
        }

        #endregion

        public event EventHandler<EventArgs> FixTaken;

        public void NotifyFixTaken()
        {
            this.FixTaken?.Invoke(this, EventArgs.Empty);
        }

        public async Task<IReadOnlyList<FixSourceDto>> GetFixSourcesAsync()
        {
            try
            {
                using (var dataContext = DataArchiveContext.Create(ConnectionProvider, eventDatabase.DatabaseName))
                {
                    return await dataContext.FixSources
                        .Select(i => new FixSourceDto
                        {
                            Id = i.Id,
                            Name = i.Name
                        }).ToListAsync();
                }
               
            }
            catch (Exception e)
            {
                // Any failure, including a null eventDatabase, is traced, and the method returns
                // null rather than an empty list.
                Trace.WriteLine("GetFixSourcesAsync Error: " + e.Message);
            }

            return null;
        }
    }
}
