/*
 * Plugs geodetics synchronization into the network service through MEF. The exported factory
 * receives the GeodesyModule and builds one NetworkServiceClient per controller. That client
 * creates, loads and registers a GeodeticsSyncService only if it is enabled at load time, and it
 * tears the service down again on unload.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Geodetics.NetworkServices
{
    internal class NetworkServiceClient : WebNetworkServiceClient
    {
        private static readonly System.Guid ServiceId = System.Guid.Parse("F6714515-7AE8-468D-A2D3-76323AE3531C");
        private const string ServiceName = "Geodetics";
        private const string ServiceDescription = "Geodetics network synchronization.";

        private GeodesyModule geodesyModule;
        private GeodeticsSyncService geodeticsSyncService;

        public NetworkServiceClient(GeodesyModule geodesyModule, IWebServiceController networkDataService) : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), networkDataService)
        {
            this.geodesyModule = geodesyModule;
        }

        public override Task LoadAsync()
        {
            // The enabled flag is checked only here, so changing it has no effect until the next
            // LoadAsync.
            if (IsEnabled)
            {
                geodeticsSyncService = new GeodeticsSyncService(geodesyModule, WebServiceController);
                geodeticsSyncService.Load();
                // Load runs before registration, so the first sync is already scheduled by the
                // time the data link is added.
                AddDataLink(geodeticsSyncService);
            }
            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            if (geodeticsSyncService != null)
            {
                geodeticsSyncService.Unload();
                RemoveDataLink(geodeticsSyncService);
                // Clearing the field makes a second UnloadAsync, or one that follows a disabled
                // load, do nothing.
                geodeticsSyncService = null;
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// MEF finds this factory through the INetworkServiceClientFactory export and supplies
    /// GeodesyModule to the importing constructor.
    /// </summary>
    [Export(typeof(INetworkServiceClientFactory))]
    internal class NetworkServiceClientFactory : INetworkServiceClientFactory
    {
        private GeodesyModule geodesyModule;

        [ImportingConstructor]
        public NetworkServiceClientFactory(GeodesyModule geodesyModule)
        {
            this.geodesyModule = geodesyModule;
        }

        public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
        {
            return new NetworkServiceClient(geodesyModule, networkDataService);
        }
    }
}
