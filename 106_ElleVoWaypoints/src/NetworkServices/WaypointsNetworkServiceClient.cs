/*
 * Plugs waypoint syncing into the web network service. A MEF-exported factory receives the
 * waypoint service through its importing constructor and builds a client for each web service
 * controller. The client's LoadAsync creates, loads and registers a WaypointSyncService as a data
 * link only when the client is enabled, and UnloadAsync unloads and unregisters it.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Waypoints.NetworkServices
{
    internal class WaypointsNetworkServiceClient : WebNetworkServiceClient
    {
        private static readonly Guid ServiceId = new Guid("9896BE3E-42E1-48EA-8282-2257AAD2A6B3");
        private const string ServiceName = "Waypoints";
        private const string ServiceDescription = "Waypoints network service client";

        private readonly IWaypointService waypointService;
        private WaypointSyncService waypointSyncService;

        public WaypointsNetworkServiceClient(IWaypointService waypointService, IWebServiceController navViewNetworkDataService)
            : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), navViewNetworkDataService)
        {
            this.waypointService = waypointService;
        }

        public override Task LoadAsync()
        {
            // A disabled client registers nothing, and UnloadAsync then finds no sync service to
            // remove.
            if (IsEnabled)
            {
                waypointSyncService = new WaypointSyncService(waypointService, WebServiceController);
                // Load runs before AddDataLink, so the event handlers and the initial run request
                // are in place when the link is registered.
                waypointSyncService.Load();
                AddDataLink(waypointSyncService);
            }
            // The work is synchronous, so a task that has already completed is returned.
            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            if (waypointSyncService != null)
            {
                waypointSyncService.Unload();
                RemoveDataLink(waypointSyncService);
                // Clearing the field makes a second unload a no-op.
                waypointSyncService = null;
            }
            return Task.CompletedTask;
        }
    }

    [Export(typeof(INetworkServiceClientFactory))]
    internal class NetworkServiceClientFactory : INetworkServiceClientFactory
    {
        private IWaypointService waypointService;

        [ImportingConstructor]
        public NetworkServiceClientFactory(IWaypointService waypointService)
        {
            this.waypointService = waypointService;
        }

        /// <summary>
        /// Each call builds a new client that shares the single imported waypoint service.
        /// </summary>
        public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
        {
            return new WaypointsNetworkServiceClient(waypointService, networkDataService);
        }
    }
}
