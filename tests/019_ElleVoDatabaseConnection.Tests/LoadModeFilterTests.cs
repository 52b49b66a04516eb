/*
 * Checks that the database-connection loader's Loading step keeps every registered database
 * module, whatever its SupportedModes, both in real time and in replay. The loader is built
 * through its non-public constructor, and reflection fills its private _shell and databaseModules
 * fields before Loading is called. The test then awaits the private _loadingTask, so the assertion
 * sees the list after that work ends. Shell gives a real value only for IsReplay and Module only
 * for SupportedModes, Id and the fixed members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.DatabaseConnection.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Modules.Explorer;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.StatusBar;
using ElleVo.Modules.ToolBars;
using Xunit;

namespace ElleVo.DatabaseConnection.Tests
{
    public class LoadModeFilterTests
    {
        // The connection the loader makes needs the shared folders, and this class may run first.
        static LoadModeFilterTests() => Config.SetDefaultSharedProjectFolders(DatabaseConnectionTests.ProjectRoot);

        // The loader's Loading step keeps every database module in real time and in replay,
        // with SupportedModes as 018, 021, 097 and 102 declare them.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task LoaderKeepsEachDatabaseModule(bool replay)
        {
            var modes = new[]
            {
                LoadModes.Archive,                                 // 018 QuickFixDataArchiveModule
                LoadModes.Project,                                 // 018 ConfigurationChangeWatcher
                LoadModes.Replay | LoadModes.Facility,             // 018 DataArchiveDatabaseModule
                LoadModes.Replay | LoadModes.Simulation,           // 018 DvlCalibrationDatabaseModule
                LoadModes.Runtime | LoadModes.Replay,              // 021 DocumentsDatabaseModule
                LoadModes.CreateUpgrade,                           // 097 TideModule
                LoadModes.Database,                                // 097 SqlDtmModule
                LoadModes.DatabaseManager | LoadModes.Processing,  // 102 UsblCalibrationDatabaseModule
            };
            // The true argument lets Activator use a non-public constructor.
            var loader = (DatabaseConnectionModule)Activator.CreateInstance(typeof(DatabaseConnectionModule), true);
            // _shell is declared on ModuleBase, so the field is looked up on that type rather than
            // on the loader type.
            typeof(ModuleBase).GetField("_shell", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loader, new Shell { IsReplay = replay });
            var loaderType = typeof(DatabaseConnectionModule);
            var modules = (List<IDatabaseModule>)loaderType.GetField("databaseModules", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader);
            // The list read from the field is the loader's own instance, so adding to it registers
            // the modules.
            modules.AddRange(modes.Select(m => new Module { SupportedModes = m }));

            loader.Loading();
            // Awaiting the task stored in _loadingTask makes the check run after whatever Loading
            // started has finished.
            await (Task)loaderType.GetField("_loadingTask", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader);

            // The same modes in the same order mean no module was removed or reordered.
            Assert.Equal(modes, modules.Select(m => m.SupportedModes).ToArray());
        }

        private class Shell : IShell
        {
            public bool IsReplay { get; set; }
            public IWorkspace ActiveItem => null;
            public IMenu Menu => null;
            public IRibbon Ribbon => null;
            public IToolBars ToolBars => null;
            public IStatusBar StatusBar => null;
            public ISystemExplorer Explorer => null;
            public void ShowTool(ITool model, int? maxInstances = null) { }
            public void ShowWorkspace(IWorkspace model) { }
            public void OpenProject(OpenProjectData openProjectData, Action onProjectOpening = null) { }
        }

        private class Module : IDatabaseModule
        {
            public LoadModes SupportedModes { get; set; }
            public Guid Id { get; } = Guid.NewGuid();
            public string Name => "Module";
            public string Description => "";
            public string LoadingError { get; set; }
            public bool IsEnabled => true;
            public bool IsLoaded => false;
            public void NotifyLoadingError() { }
            /// <summary>
            /// Task.FromResult(0) is already completed, so awaiting it finishes at once.
            /// </summary>
            public Task OnLoadingAsync() => Task.FromResult(0);
            public Task LoadAsync(IDatabaseConnection databaseConnection) => Task.FromResult(0);
            public void LoadWorkspace(ExplorerItem databaseExplorerItem, MenuItem databaseMenuItem) { }
            public void Unload() { }
            public XElement ToXElement(XName name) => new XElement(name, new XAttribute("Id", Id));
            public void FromXElement(XElement element) { }
        }
    }
}
