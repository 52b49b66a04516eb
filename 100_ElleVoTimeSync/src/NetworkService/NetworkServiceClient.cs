/*
 * Registers the time-sync service with the web network service. When loaded while enabled, it
 * attaches two data links built from the same module and controller: a periodic time publisher and
 * a subscriber that passes received times back into the module. UnloadAsync detaches both links
 * and asks the receiver to clean up.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.Models;

namespace ElleVo.TimeSync.NetworkService
{
    internal class NetworkServiceClient : WebNetworkServiceClient
    {
        private static readonly Guid ServiceId = new Guid("781CFF13-E54D-438F-A172-0F8D09D666FC");

        private const string ServiceName = "Time Sync";
        private const string ServiceDescription = "Time network synchronization.";

        private readonly TimeSyncModule timeSyncModule;
        private PublishTimeSync publishingTimeSync;
        private TimeSyncReceiver timeSyncReceiver;

        public NetworkServiceClient(TimeSyncModule timeSyncModule, IWebServiceController networkDataService)
            : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), networkDataService)
        {
            this.timeSyncModule = timeSyncModule;
        }

        public override Task LoadAsync()
        {
            // If the client is disabled at load, no links are created, both fields stay null, and
            // a later unload does nothing.
            if (IsEnabled)
            {
                publishingTimeSync = new PublishTimeSync(timeSyncModule, WebServiceController);
                AddDataLink(publishingTimeSync);

                timeSyncReceiver = new TimeSyncReceiver(timeSyncModule, WebServiceController);
                AddDataLink(timeSyncReceiver);
            }

            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            // LoadAsync sets both links together, so the publisher field alone marks the loaded
            // state.
            if (publishingTimeSync != null)
            {
                RemoveDataLink(publishingTimeSync);
                RemoveDataLink(timeSyncReceiver);

                timeSyncReceiver?.Cleanup();

                // Nulling both fields makes a repeated unload a no-op and lets a later LoadAsync
                // create fresh links.
                publishingTimeSync = null;
                timeSyncReceiver = null;
            }

            return Task.CompletedTask;
        }
    }
}
