/*
 * Exported through MEF so the network service can build this module's client. The factory keeps
 * the imported TimeSyncModule and passes it, with each supplied web service controller, into a new
 * NetworkServiceClient on every call.
 */
using System.ComponentModel.Composition;
using ElleVo.NetworkService.Models;

namespace ElleVo.TimeSync.NetworkService
{
    [Export(typeof(INetworkServiceClientFactory))]
    internal class NetworkServiceClientFactory : INetworkServiceClientFactory
    {
        private TimeSyncModule timeSyncModule;

        [ImportingConstructor]
        public NetworkServiceClientFactory(TimeSyncModule timeSyncModule)
        {
            this.timeSyncModule = timeSyncModule;
        }

        public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
        {
            return new NetworkServiceClient(timeSyncModule, networkDataService);
        }
    }
}
