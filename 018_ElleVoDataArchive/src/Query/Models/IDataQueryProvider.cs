/*
 * Exposes the list of data queries, with events raised when one is added or removed.
 */
using System.Collections.Generic;
using ElleVo.Common.Events;

namespace ElleVo.DataArchive.Query.Models
{
  internal interface IDataQueryProvider
  {
    IList<DataQuery> DataQueries { get; }

    event System.EventHandler<EventArgs<DataQuery>> DataQueryAdded;
    event System.EventHandler<EventArgs<DataQuery>> DataQueryRemoved;
  }
}
