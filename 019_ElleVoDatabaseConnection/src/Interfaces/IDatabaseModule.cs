using System;
using System.Threading.Tasks;
using ElleVo.Common.Interfaces;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.DatabaseConnection.Interfaces
{
    /// <summary>
    /// Contract for a pluggable module that loads with the database connection. LoadAsync comes
    /// first and LoadWorkspace after, and Unload is allowed when the module is not loaded.
    /// </summary>
    public interface IDatabaseModule : IUniqueName, IXSerializable
    {
        LoadModes SupportedModes { get; }
       
        string LoadingError { get; set; }

        bool IsEnabled { get; }

        bool IsLoaded { get; }

        void NotifyLoadingError();

        Task OnLoadingAsync();

        Task LoadAsync(IDatabaseConnection databaseConnection);

        void LoadWorkspace(ExplorerItem databaseExplorerItem, MenuItem databaseMenuItem);

        void Unload();

    }
}

namespace ElleVo.DatabaseConnection
{
    using System;

    /// <summary>
    /// Flags: All is Realtime | Replay, so a module's SupportedModes can be tested against a mode
    /// with a bitwise AND.
    /// </summary>
    [Flags]
    public enum LoadModes : int
    {
        None = 0, 
        Realtime = 1, 
        /// <summary>
        /// The name the module code uses for the real-time (not replay) mode.
        /// </summary>
        Runtime = Realtime,
        Replay = 2, 
        All = 3,
        /// <summary>
        /// Other names of the values above, as the module files name them.
        /// </summary>
        Facility = Realtime,
        Simulation = Realtime,
        DatabaseManager = Realtime,
        Processing = Replay,
        Archive = All,
        Project = All,
        Database = All,
        CreateUpgrade = All
    }
}
