/*
 * Publishes this machine's current UTC time to the network's time-sync pub-sub channel as POSIX
 * seconds. The periodic base link runs the job built by CreateJob with a 10-second UpdateInterval.
 * Each run calls DoSync, which publishes only while the module's sync source is alive and then
 * records a status message.
 */
using System;
using System.Threading;
using ElleVo.Common.Time;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.TimeSync.NetworkService
{
    internal class PublishTimeSync : PeriodicDataLink
    {
        private const string TimeSyncTypeNamespace = "timesync";

        private static readonly Guid TimeSyncTypeId = new Guid("A9C580BB-8D36-4586-8695-2D7D40E833D9");
        private static readonly Guid TimeSyncServiceId = new Guid("{801AFE87-E601-4EA3-A18B-D55C854ADAA7}");

        private readonly TimeSyncModule timeSyncModule;
        private readonly IWebServiceController webServiceController;

        public PublishTimeSync(TimeSyncModule timeSyncModule, IWebServiceController webServiceController)
            : base(webServiceController.JobRunner)
        {
            this.timeSyncModule = timeSyncModule;
            this.webServiceController = webServiceController;

            // Starts disabled, so nothing is published until something else enables the link.
            IsEnabled = false;
            UpdateInterval = TimeSpan.FromSeconds(10.0d);
        }

        public override Guid Id => TimeSyncServiceId;

        public override string Name => "Time Sync Publisher";

        public override string Description => Name;

        public Guid AssetTypeId => TimeSyncTypeId;

        private void DoSync(CancellationToken cancellationToken)
        {
            // Make sure sync source is alive
            if (timeSyncModule.UtcTimeSync?.TimeSyncSourceIsAlive != true)
            {
                // Thrown when the module's UtcTimeSync is null or its source is not alive, so no
                // time from an unsynchronized clock is sent.
                throw new Exception("Time sync invalid");
            }

            // Get current time
            DateTime currentTime = TimeController.UtcNow;

            // Convert to posix format (datetime.total_seconds).
            double currentTimePosix = currentTime.ToUnixTime().TotalSeconds;

            // Publish time with namespace.

            webServiceController.PubSubClient.Publish(
                webServiceController.GetNamespace(TimeSyncTypeNamespace),
                currentTimePosix);

            // Status text shown for the link, holding the published time in round-trip "O" format.
            lastMessage = $"Publish Time {currentTime:O}";
        }

        protected override Job CreateJob()
        {
            // Wires DoSync into a job, together with the base class's completion and exception
            // handlers.
            return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
        }
    }
}
