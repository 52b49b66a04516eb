/*
 * Expands a list of query data sources with every ancestor reachable through Parent links, giving
 * each item's full path to its root.
 */
using System.Collections.Generic;
using System.Linq;

using ElleVo.DataArchive.Query.Models;

namespace ElleVo.DataArchive.Query.Views
{
  /// <summary>
  /// Helper methods for handling lists of QueryDataSource objects and QueryDataSource trees.
  /// </summary>
  internal static class QueryDataSourceHelpers
  {
    public static IEnumerable<QueryDataSource> WithParents(this IList<QueryDataSource> items)
    {
      // Seeding the set with the inputs merges duplicates, and the result follows set order, not
      // input order.
      var ret = new HashSet<QueryDataSource>(items);
      foreach (var item in items)
      {
        // Climbs Parent links until one is null.
        for (var parent = item.Parent; parent != null; parent = parent.Parent)
        {
          if (!ret.Contains(parent))
          {
            ret.Add(parent);
          }
        }
      }
      return ret;
    }
  }
}
