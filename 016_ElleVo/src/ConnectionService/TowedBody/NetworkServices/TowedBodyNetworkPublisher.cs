/*
 * Publishes a local towed body's state to the pub-sub client under the towed body's Id, and
 * answers initial-heading requests sent on a topic derived from that Id. A state change queues a
 * publish job on the base link's job runner, at most one per update interval. The job reads the
 * body's state when it runs and serializes it to protobuf bytes. Incoming requests are parsed and
 * applied through SetInitialHeading. Cleanup removes the state handler and the request
 * subscription.
 */
using System;
using System.Threading;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Protobuf.State;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;
using Google.Protobuf;

namespace ElleVo.ConnectionService.TowedBody.NetworkServices
{
    internal class TowedBodyNetworkPublisher : PublishingDataLink, ISubscriber<byte[]>
    {
        public TowedBodyNetworkPublisher(Models.LocalTowedBody towedBody, IWebServiceController webController) :
            base(webController.JobRunner)
        {
            this.webController = webController;
            this.towedBody = towedBody;

            // The request topic comes from the same method the subscriber uses to send requests,
            // so both sides use the same topic.
            initializeHeadingRequestId = TowedBodyNetworkSubscriber.GenerateInitializeHeadingRequestId(towedBody);
            lastUpdateTime = TimeSpan.Zero;
            UpdateInterval = DefaultMinPublishInterval;

            webController.PubSubClient.Subscribe<byte[]>(initializeHeadingRequestId, OnTopicPublished);
            towedBody.StateChanged += OnStateChanged;
        }

        private readonly IWebServiceController webController;
        private readonly Models.LocalTowedBody towedBody;
        private readonly Guid initializeHeadingRequestId;

        private static readonly TimeSpan DefaultMinPublishInterval = TimeSpan.FromSeconds(1);

        public override Guid Id => towedBody.Id;

        public override string Name => towedBody.Name;

        public override string Description => towedBody.Description;

        public void OnStateChanged(object sender, EventArgs e)
        {
            TimeSpan now = TimeController.SystemNow;
            // A change arriving less than UpdateInterval after the last update is dropped, not
            // deferred. With the one-second default and a publish at 10.0 s, a change at 10.4 s is
            // skipped and one at 11.0 s queues a job.
            if (!(now - lastUpdateTime >= UpdateInterval))
            {
                return;
            }

            AddJob(PublishData);
            lastMessage = "Publish state.";
            lastUpdateTime = now;
            nextUpdateTime = now + UpdateInterval;
        }

        private void PublishData(CancellationToken token)
        {
            // The job publishes whatever state the body holds when it runs, not the state at the
            // moment of the change.
            Models.CalculationState state = towedBody.State;
            if (state == null)
            {
                return;
            }

            TowedBodyState dto = state.ToDto();
            webController.PubSubClient.Publish(towedBody.Id, dto.ToByteArray());
        }

        public void OnTopicPublished(Guid id, byte[] args)
        {
            try
            {
                if (id != TowedBodyNetworkSubscriber.GenerateInitializeHeadingRequestId(towedBody))
                {
                    return;
                }

                var requestDto = TowedBodyInitializeHeading.Parser.ParseFrom(args);
                var targetPosition = new Geographic2D(Latitude.FromDegrees(requestDto.TargetLatitude),
                    Longitude.FromDegrees(requestDto.TargetLongitude));

                towedBody.SetInitialHeading(targetPosition);
                lastMessage = "Set initial heading request";
                // Recording the request time also restarts the throttle window, so a state change
                // within the next interval is not published.
                lastUpdateTime = TimeController.SystemNow;
            }
            catch
            {
                failureCount++;
            }
        }

        protected override void OnCleanup()
        {
            towedBody.StateChanged -= OnStateChanged;
            webController.PubSubClient.Unsubscribe(initializeHeadingRequestId);
        }
    }
}
