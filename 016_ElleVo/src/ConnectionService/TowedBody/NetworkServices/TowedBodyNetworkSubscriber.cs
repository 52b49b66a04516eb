/*
 * Mirrors a remote towed body from pub-sub messages. It subscribes to the body's Id, decodes each
 * payload into a calculation state and hands it to the body with the sender's timestamp converted
 * to system time. In the other direction, the body's InitializeHeading event becomes a request
 * message on the derived topic the publisher listens to. Success marks the link OK and resets the
 * failure count; any exception only increments the count.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.TowedBody.Events;
using ElleVo.ConnectionService.TowedBody.Models;
using ElleVo.NavViewCore.Protobuf.State;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;
using Google.Protobuf;

namespace ElleVo.ConnectionService.TowedBody.NetworkServices
{
    internal class TowedBodyNetworkSubscriber : RemoteDataLink, ISubscriber<byte[]>
    {
        public TowedBodyNetworkSubscriber(Models.RemoteTowedBody towedBody, IWebServiceController webController)
        {
            this.towedBody = towedBody;
            this.webController = webController;

            webController.PubSubClient.Subscribe<byte[]>(towedBody.Id, OnTopicPublished);
            towedBody.InitializeHeading += OnInitializeHeading;
        }

        private readonly RemoteTowedBody towedBody;
        private readonly IWebServiceController webController;

        /// <summary>
        /// Derives the request topic from the towed body's Id and a fixed name. Publisher and
        /// subscriber both call this method, so they address the same topic without exchanging it.
        /// </summary>
        public static Guid GenerateInitializeHeadingRequestId(Models.TowedBody towedBody)
        {
            return GuidUtility.Create(towedBody.Id, "InitializeHeading");
        }

        public override Guid Id => towedBody.Id;

        public override string Name => towedBody.Name;

        public override string Description => towedBody.Description;

        public void OnTopicPublished(Guid topicId, byte[] args)
        {
            try
            {
                TowedBodyState dto = TowedBodyState.Parser.ParseFrom(args);
                CalculationState state = dto.FromDto();

                // The sender's LastModified, converted from UTC to system time, is used both as
                // the body's update time and as the link's last-update time, rather than the local
                // receive time.
                DateTime utcTime = state.LastModified.UtcDateTime;
                TimeSpan systemTime = TimeController.SystemFromUtc(utcTime);
                towedBody.UpdateState(systemTime, state);

                isLinkOk = true;
                failureCount = 0;
                lastUpateTime = systemTime;
                lastMessage = "Updated @ " + utcTime.ToTimeUserString();
            }
            catch
            {
                failureCount++;
            }
        }

        private void OnInitializeHeading(object sender, InitialHeadingEventArgs e)
        {
            try
            {
                // A request with an invalid target is dropped without changing the link status.
                if (!e.TargetGeographic2D.IsValid)
                {
                    return;
                }

                var requestDto = new TowedBodyInitializeHeading
                {
                    TargetLatitude = e.TargetGeographic2D.Lat.DecimalDegrees,
                    TargetLongitude = e.TargetGeographic2D.Lon.DecimalDegrees
                };

                webController.PubSubClient.Publish(GenerateInitializeHeadingRequestId(towedBody), requestDto.ToByteArray());

                isLinkOk = true;
                failureCount = 0;
                lastUpateTime = TimeController.SystemNow;
                lastMessage = "Send initialize heading request";
            }
            catch 
            {
                failureCount++;
            }
        }

        protected override void OnCleanup()
        {
            webController.PubSubClient.Unsubscribe(towedBody.Id);
            towedBody.InitializeHeading -= OnInitializeHeading;
        }
    }
}
