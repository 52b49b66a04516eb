/*
 * Republishes a real-time crane's latest data over the pub/sub client when the crane reports a
 * state change, throttled by an update interval. The constructor hooks the crane's StateChanged
 * event. OnStateChanged queues PublishData as a job on the base link's job runner once enough time
 * has passed since the last publish. OnCleanup detaches the handler. Id, Name and Description pass
 * straight through to the wrapped crane.
 */
using ElleVo.Cranes.Models;
using ElleVo.Common.Time;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using System;
using System.Threading;

namespace ElleVo.Cranes.NetworkServices
{
    /// <summary>
    /// Data link publisher for Crane.
    /// </summary>
    class CraneNetworkPublisher : PublishingDataLink
    {
        internal static readonly Guid StateTopicId = new Guid("{ECF0E139-98EF-47F8-BAC5-3FA0D045DF33}");
        /// <summary>
        /// Default throttle: at most one queued publish per two seconds of system time.
        /// </summary>
        private static TimeSpan DefaultMinPublishInterval = TimeSpan.FromSeconds(2);

        private IWebServiceController webController;
        private RealTimeCrane localCrane;

        public CraneNetworkPublisher(RealTimeCrane crane, IWebServiceController webController) : base(webController.JobRunner)
        {
            this.webController = webController;

            // Starting at zero lets the first state change publish at once, as long as SystemNow
            // is already past the interval.
            this.lastUpdateTime = TimeSpan.Zero;
            UpdateInterval = DefaultMinPublishInterval;
            this.localCrane = crane;
            // Must be detached in OnCleanup, or the crane keeps this publisher alive and still
            // calls it.
            crane.Crane.StateChanged += OnStateChanged;
        }

        public override Guid Id
        {
            get
            {
                return localCrane.Id;
            }
        }

        public override string Name
        {
            get
            {
                return localCrane.Name;
            }
        }

        public override string Description
        {
            get
            {
                return localCrane.Description;
            }
        }

        public void OnStateChanged(object sender, EventArgs e)
        {
            var nowTime = TimeController.SystemNow;
            // Changes inside the interval are dropped, not deferred. With events at 10.0s, 11.0s
            // and 12.5s: 10.0 publishes, 11.0 is skipped (1.0 < 2), and 12.5 publishes (2.5 >= 2).
            if ((nowTime - lastUpdateTime) >= UpdateInterval)
            {
                // The job reads LastCraneData when it runs, not when the event fired, so it sends
                // the newest data.
                AddJob(PublishData, null, null);
                lastMessage = "Publish state.";
                lastUpdateTime = nowTime;
                nextUpdateTime = nowTime + UpdateInterval;
            }
        }

        private void PublishData(CancellationToken token)
        {
            var cranedata = localCrane.Crane.LastCraneData;
            // No data has been received yet, so nothing is sent.
            if (cranedata != null)
            {
                // The topic key is the crane Id, which the subscriber side also uses.
                webController.PubSubClient.Publish(localCrane.Id, cranedata.ToDTO());
            }
        }

        protected override void OnCleanup()
        {
            localCrane.Crane.StateChanged -= OnStateChanged;
        }
    }
}
