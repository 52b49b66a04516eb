/*
 * Attaches the AIS components to the network service on load and detaches them on unload.
 * LoadAsync gives the injected repository cache to the AIS network client only when the client is
 * enabled. When enabled it also creates an AisConfigSyncService, loads it and registers it as a
 * data link. UnloadAsync clears the cache, then unloads and removes the sync service.
 * InjectRepositoryCache has to be called before LoadAsync for the cache to reach the client.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Ais.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Ais.NetworkService
{
    internal class NetworkServiceClient : WebNetworkServiceClient, IRedisNetworkServiceClient
    {
        private static readonly Guid ServiceId = new Guid("{55CA923C-7B44-4A3D-91B8-B91D84078264}");
        private const string ServiceName = "AIS";
        private const string ServiceDescription = "AIS Network Service Client";

        private readonly IAisNetworkClient ais;
        private IAisService aisService;
        private readonly IWebServiceController networkDataService;
        private IRepositoryCache redisCache;

        private AisConfigSyncService configSyncService;

        public NetworkServiceClient(IAisNetworkClient ais, IAisService aisService, IWebServiceController networkDataService) :
            base(new UniqueName(ServiceId, ServiceName, ServiceDescription), networkDataService)
        {
            this.ais = ais;
            this.aisService = aisService;
            this.networkDataService = networkDataService;
        }


        public override Task LoadAsync()
        {
            // When disabled, null is passed so the client holds no cache; when ais is null the
            // call is skipped.
            ais?.SetCache(IsEnabled ? redisCache : null);

            if (IsEnabled)
            {
                // A new sync service is created on each load, and it gets a fresh LocalServiceId.
                configSyncService = new AisConfigSyncService(aisService, networkDataService);
                configSyncService.Load();
                AddDataLink(configSyncService);
            }

            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            ais?.SetCache(null);

            // This guard lets UnloadAsync run when no sync service was created. Nulling the field
            // turns a repeated unload into a no-op.
            if (configSyncService != null)
            {
                configSyncService.Unload();
                RemoveDataLink(configSyncService);
                configSyncService = null;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The cache is only stored here; it is used at the next LoadAsync.
        /// </summary>
        public void InjectRepositoryCache(IRepositoryCache cache)
        {
            redisCache = cache;
        }
    }
}
