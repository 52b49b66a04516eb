/*
 * Wraps guidance synchronization as a web network service client. When the client is loaded while
 * enabled, it builds a GuidanceSyncService over the user's guidance collection and the web service
 * controller, starts it, and registers it as a data link. Unloading stops that service,
 * unregisters it and drops the reference.
 */
using ElleVo.Guidance.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.Common.Helpers;
using System;
using System.Threading.Tasks;

namespace ElleVo.Guidance.NetworkServices
{
    class GuidanceNetworkServiceClient : WebNetworkServiceClient
    {
        const string ServiceName = "Guidance";
        const string ServiceDescription = "Guidance network service client";
        readonly static Guid ServiceId = new Guid("{2790E812-4B8F-4923-83AB-DCA850FF62FC}");

        readonly UserGuidanceService guidanceService;
        /// <summary>
        /// Null until LoadAsync runs with the client enabled, and reset to null by UnloadAsync, so
        /// a repeated unload does nothing.
        /// </summary>
        GuidanceSyncService guidanceSyncService;

        public GuidanceNetworkServiceClient(UserGuidanceService guidanceService, IWebServiceController navViewNetworkDataService)
            : base(new UniqueName(GuidanceNetworkServiceClient.ServiceId, GuidanceNetworkServiceClient.ServiceName, GuidanceNetworkServiceClient.ServiceDescription), navViewNetworkDataService)
        {
            this.guidanceService = guidanceService;
        }

        public override Task LoadAsync()
        {
            // When the client is disabled, no sync service is created and the returned task
            // completes with no data link registered.
            if (this.IsEnabled)
            {
                this.guidanceSyncService = new GuidanceSyncService(this.guidanceService, this.WebServiceController);
                this.guidanceSyncService.Load();
                this.AddDataLink(this.guidanceSyncService);
            }

            // The work above runs synchronously, so an already completed task is returned.
            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            // Skipped when LoadAsync never created a service, for example because the client was
            // disabled at load time.
            if (this.guidanceSyncService != null)
            {
                this.guidanceSyncService.Unload();
                this.RemoveDataLink(this.guidanceSyncService);
                this.guidanceSyncService = null;
            }

            return Task.CompletedTask;
        }
    }
}
