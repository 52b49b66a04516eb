/*
 * Keeps a list of selected database ids that can be cleared or added to.
 */
using System.Collections.Generic;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.Query.Models
{
  internal interface ISelectedDatabaseProvider
  {
    IList<int> SelectedDatabases { get; }
    void ClearDatabases();
    void AddDatabase(int dbId);
  }
}
