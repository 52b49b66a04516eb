/*
 * Goes through data sources and yields each configuration that is an IFullContextDataSource,
 * followed depth-first by the full-context configurations found among that configuration's own
 * input sources.
 */
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations
{
    public static class FullContextDataSourceExtensions
    {
        public static IEnumerable<IFullContextDataSource> FindAllParentFullContextDataSources(
                 this IEnumerable<DataSource> dataSources)
        {
            foreach (var ds in dataSources)
            {
                // The method is a lazy iterator, so Configuration is invoked again every time the
                // result is enumerated.
                var configInstance = ds.Configuration.Invoke();
                if (configInstance is IFullContextDataSource gds)
                {
                    yield return gds;
                    foreach (var p in FindAllParentFullContextDataSources(gds.GetInputDataSources()))
                    {
                        yield return p;
                    }
                }
            }
        }

    }
}
