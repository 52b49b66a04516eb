/*
 * Listens on the network's time-sync channel and feeds each received POSIX time into the module's
 * UTC sync as a network time message, but only while the configured method is Network. Every
 * message, whether used or discarded, marks the link as working and updates its last-update time
 * and status text. OnCleanup drops the subscription.
 */
using System;
using ElleVo.Common.Time;
using ElleVo.TimeSync.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.TimeSync.NetworkService
{
    internal class TimeSyncReceiver : RemoteDataLink
    {
        private const string TimeSyncTypeNamespace = "timesync";

        private static readonly Guid TimeSyncServiceId = new Guid("{801AFE89-E601-4EA7-A18B-D55C854ADAA8}");

        private readonly IWebServiceController webServiceController;
        private readonly TimeSyncModule timeSyncModule;

        public TimeSyncReceiver(TimeSyncModule timeSyncModule, IWebServiceController webServiceController)
        {
            this.timeSyncModule = timeSyncModule;
            this.webServiceController = webServiceController;

            // Because the subscription is made in the constructor, messages can arrive as soon as
            // the receiver exists, even before it is added as a data link.
            webServiceController.PubSubClient.Subscribe<double>(
                webServiceController.GetNamespace(TimeSyncTypeNamespace), OnTimeReceived);
        }

        private void OnTimeReceived(string channel, double posixTime)
        {
            // Only accept time if configured to do so
            if (timeSyncModule.UtcTimeSync.Config.Method == UtcSyncMethod.Network)
            {
                // Convert to datetime
                DateTime utcTime = posixTime.FromUnixTime();
                // The receipt is stamped with the local system clock, which pairs the sender's UTC
                // with the moment it arrived here.
                TimeSpan systemTime = TimeController.SystemNow;

                // Add sample to time sync
                timeSyncModule.UtcTimeSync.SetNetworkTimeMessage(
                    new NetworkMessageUtc(systemTime, utcTime, $"Received {utcTime:O} from Network Service"));

                lastMessage = "Updated time sync service from network";
            }
            else
            {
                lastMessage = "Time message discarded";
            }

            // These updates run for discarded messages too, so the link reports as working while
            // time messages keep arriving, whatever the sync method.
            lastUpateTime = TimeController.SystemNow;
            isLinkOk = true;
        }

        public override Guid Id => TimeSyncServiceId;

        public override string Name => "Time Sync Receiver";

        public override string Description => "Time Sync Receiver";

        protected override void OnCleanup()
        {
            // Unsubscribes from the same namespaced channel that the constructor subscribed to.
            webServiceController.PubSubClient.Unsubscribe(webServiceController.GetNamespace(TimeSyncTypeNamespace));
        }
    }
}
