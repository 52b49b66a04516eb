/*
 * Builds station data providers over a local database, holding one on-demand service and database
 * id and asking that service for a data service each time a provider is created.
 */
using ElleVo.DataArchive.Interfaces;

namespace ElleVo.UsblCal.Models
{
    public class LocalStationDataProviderFactory : IStationDataProviderFactory
    {
        private readonly IOnDemandDatabaseService dataService;
        private readonly int databaseId;

        public LocalStationDataProviderFactory(IOnDemandDatabaseService dataService, int databaseId)
        {
            this.databaseId = databaseId;
            this.dataService = dataService;
        }

        public IStationDataProvider Create(ICalDataReceiver cal, StationDataConfig stationConfig)
        {
            // The factory keeps no reference to the data service it requests, so each provider
            // receives whatever this call returns.
            return new LocalStationDataProvider(dataService.CreateDataService(databaseId), cal, stationConfig);
        }
    }
}
