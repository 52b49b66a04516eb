/*
 * Publishes a local true-wind connection's state to the pub-sub service, on a topic equal to the
 * connection's Id. Each StateChanged event queues a publish job, but at most one per update
 * interval; events arriving sooner are dropped rather than delayed.
 */
using System;
using System.Threading;
using Google.Protobuf;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.Environmental.Events;
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.ConnectionService.Environmental.NetworkServices
{
    internal class EnvironmentalNetworkPublisher : PublishingDataLink
    {
        private static readonly TimeSpan DefaultMinPublishInterval = TimeSpan.FromSeconds(1);
        private readonly IWebServiceController webController;
        private readonly LocalEnvironmental environmental;

        public EnvironmentalNetworkPublisher(LocalEnvironmental environmental, IWebServiceController webController)
            : base(webController.JobRunner)
        {
            this.webController = webController;
            this.environmental = environmental;
            lastUpdateTime = TimeSpan.Zero;
            UpdateInterval = DefaultMinPublishInterval;

            environmental.StateChanged += OnStateChanged;
        }
        public override Guid Id => environmental.Id;
        public override string Name => environmental.Name;
        public override string Description => environmental.Description;

        public void OnStateChanged(object sender, EventArgs e)
        {
            var systemTime = TimeController.SystemNow;
            // With the 1 s interval, a publish at 10.0 s causes an event at 10.4 s to be ignored,
            // and the next event at or after 11.0 s publishes.
            if (!(systemTime - lastUpdateTime >= UpdateInterval)) return;

            AddJob(PublishData, null, null);

            lastMessage = "Publish state.";
            lastUpdateTime = systemTime;
            nextUpdateTime = lastUpdateTime + UpdateInterval;
        }

        void PublishData(CancellationToken token)
        {
            // The state is read when the job runs, so the newest state is sent rather than the one
            // that raised the event; a null state sends nothing.
            var state = environmental.State;
            if (state == null) return;
 
            webController.PubSubClient.Publish(environmental.Id, state.ToDto().ToByteArray());
        }

        protected override void OnCleanup()
        {
            environmental.StateChanged -= OnStateChanged;
        }
    }
}
