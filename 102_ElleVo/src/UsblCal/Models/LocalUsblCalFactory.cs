/*
 * Builds UsblCalibration objects bound to one on-demand database. Both Create overloads pair a
 * config with a new LocalStationDataProviderFactory and LocalUsblCalPersistenceHandler made from
 * the stored service and id. The XElement overload first fills a fresh UsblCalProcessingConfig
 * from the XML.
 */
using System.Xml.Linq;
using ElleVo.DataArchive.Interfaces;

namespace ElleVo.UsblCal.Models
{
    public class LocalUsblCalFactory : IUsblCalFactory
    {
        public LocalUsblCalFactory(IOnDemandDatabaseService databaseService, int databaseId)
        {
            this.databaseService = databaseService;
            this.databaseId = databaseId;
        }

        #region Implementation of IUsblCalFactory

        public UsblCalibration Create(XElement element)
        {
            // Each call builds its own provider factory and persistence handler, so calibrations
            // from one factory share only the database service and id.
            var stationFactory = new LocalStationDataProviderFactory(databaseService, databaseId);
            var handler = new LocalUsblCalPersistenceHandler(databaseService, databaseId);
            var config = new UsblCalProcessingConfig();
            config.FromXElement(element);
            return new UsblCalibration(config, stationFactory, handler);
        }

        public UsblCalibration Create(UsblCalProcessingConfig config)
        {
            var stationFactory = new LocalStationDataProviderFactory(databaseService, databaseId);
            var handler = new LocalUsblCalPersistenceHandler(databaseService, databaseId);
            return new UsblCalibration(config, stationFactory, handler);
        }

        #endregion

        private readonly IOnDemandDatabaseService databaseService;
        private readonly int databaseId;
    }
}
