/*
 * Extends a list of data sources with every ancestor of each item, following Parent links up to
 * the root. A HashSet removes duplicates, so shared parents appear once and the result's order is
 * not the input order.
 */
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations
{
    public static class DataSourceHelpers
    {
        public static IEnumerable<DataSource> WithParents(this IList<DataSource> items)
        {
            HashSet<DataSource> dataSources = new HashSet<DataSource>(items);

            foreach (var item in items)
            {
                // Add Parents
                for (var parent = item.Parent; parent != null; parent = parent.Parent)
                {
                    if (!dataSources.Contains(parent))
                    {
                        dataSources.Add(parent);
                    }
                }
            }

            return dataSources;
        }
    }
}
