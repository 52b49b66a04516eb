/*
 * Builds DataService objects around a TideContextFactory. DataService then gives callers a new
 * TideDataService on request, each one built over a context taken from that factory.
 */
using ElleVo.Surface.Tides.Persistence;

namespace ElleVo.Surface.Tides.Models
{
    public static class DataServiceFactory
    {
        public static DataService Create(TideContextFactory contextFactory)
        {
            return new DataService(contextFactory);
        }
    }

    public class DataService : IDataService
    {
        private readonly TideContextFactory tideContextFactory;

        public DataService(TideContextFactory contextFactory)
        {
            tideContextFactory = contextFactory;
        }

        /// <summary>
        /// Each call passes a new result of tideContextFactory.Create() to a new TideDataService.
        /// </summary>
        public ITideDataService CreateTideDataService()
        {
            return new TideDataService(tideContextFactory.Create());
        }
    }
}
