/*
 * Builds UsblCalibration objects for remote use. Each Create call pairs a processing config with a
 * station-data provider factory and a persistence handler. Both talk through the same gRPC client,
 * and the handler is tagged with the database id kept since construction.
 */
using System.Xml.Linq;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.RemoteControl.Client
{
    public class RemoteUsblCalFactory : IUsblCalFactory 
    {
        private RemoteUsblCal.RemoteUsblCalClient client;
        private int databaseId;

        public RemoteUsblCalFactory(RemoteUsblCal.RemoteUsblCalClient client, int databaseId)
        {
            this.databaseId = databaseId;
            this.client = client;
        }

        /// <summary>
        /// Reads the config from its XML form, then builds as Create(config) does.
        /// </summary>
        public UsblCalibration Create(XElement element)
        {
            var config = new UsblCalProcessingConfig();
            config.FromXElement(element);
            return Create(config);
        }

        public UsblCalibration Create(UsblCalProcessingConfig config)
        {
            // A new factory and handler are made on every call, so two calibrations created here
            // share only the client and the database id.
            RemoteStationDataProviderFactory factory = new RemoteStationDataProviderFactory(client);
            RemoteUsblCalPersistenceHandler persistenceHandler = new RemoteUsblCalPersistenceHandler(this.client, databaseId);
            return new UsblCalibration(config, factory, persistenceHandler);
        }
    }
}
