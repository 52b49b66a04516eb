/*
 * Manages data queries and selected databases; queries can be added, removed and loaded.
 */
using ElleVo.Common.Events;

namespace ElleVo.DataArchive.Query.Models
{
  internal interface IDataQueryService : IDataQueryProvider, ISelectedDatabaseProvider
  {
    void Add(DataQuery query);
    void Remove(DataQuery query);

    void Load();
  }
}
