/*
 * Contract for the archive database service, joining the database, queryable and unique-name
 * contracts. It gives access to its manager, running archive service and config, and covers
 * initialization, service start, template export and import, and change notification. Events
 * report when initialization completes and when the archive service starts or stops.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Interfaces;
using ElleVo.DataArchive.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Interfaces
{
  public interface IArchiveDatabaseService : 
    IDatabaseService, 
    IQueryableDatabaseService, 
    IUniqueName
  {
    ArchiveDatabaseManager DatabaseManager { get; }

    DataArchiveService DataArchiveService { get; }

    bool Initialized { get; }

    bool ShouldStart { get; }

    DataArchiveConfig ArchiveConfig { get; }

    void UpdateConfig(DataArchiveConfig config);

    Task InitializeAsync();
    Task<StartInfo> StartDataArchiveServiceAsync();

    void ExportTemplate();
    void ImportTemplate();

    event EventHandler InitializationComplete;
    /// <summary>
    /// The started event carries the running DataArchiveService; the stopped event carries plain
    /// EventArgs.
    /// </summary>
    event EventHandler<Common.Events.EventArgs<DataArchiveService>> DataArchiveServiceStarted;
    event EventHandler<EventArgs> DataArchiveServiceStopped;

    void NotifyChanged();
  }
}
