/*
 * Gives quick fix code access to one database: its id and connection provider, sessions and their
 * data sources, a query data service, a session-name display flag, and a save.
 */
using System.Collections.Generic;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DatabaseConnection.Models;

namespace ElleVo.DataArchive.QuickFix.Models
{
  internal interface IDataManager
  {
    IList<DataSource> GetDataSources(Session session);
    IList<Session> GetSessions();
    int DatabaseId { get; }
    IConnectionProvider ConnectionProvider { get; }
    IQueryableDataService CreateDataService();
    bool ShowSessionNameInResult { get; }
    void Save();
  }
}
