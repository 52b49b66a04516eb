/*
 * Exported through MEF as the INetworkServiceClientFactory. The importing constructor receives the
 * AIS network client and the AIS service. Every CreateNetworkServiceClient call builds a new
 * NetworkServiceClient that shares those two with the given controller.
 */
using System.ComponentModel.Composition;
using ElleVo.Ais.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Ais.NetworkService
{
    [Export(typeof(INetworkServiceClientFactory))]
    internal class NetworkServiceClientFactory : INetworkServiceClientFactory
    {
        private readonly IAisNetworkClient ais;
        private readonly IAisService aisService;

        [ImportingConstructor]
        public NetworkServiceClientFactory(IAisNetworkClient ais, IAisService aisService)
        {
            this.ais = ais;
            this.aisService = aisService;
        }

        public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
        {
            return new NetworkServiceClient(ais, aisService, networkDataService);
        }
    }
}
