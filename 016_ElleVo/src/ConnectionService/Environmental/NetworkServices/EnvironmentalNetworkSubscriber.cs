/*
 * Receives true-wind states for a remote connection from the pub-sub service and applies them to
 * it. It subscribes in the constructor on the connection's Id, the same topic
 * EnvironmentalNetworkPublisher uses for a connection with that Id, and unsubscribes in OnCleanup.
 */
using System;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.NavViewCore.Protobuf.State;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;

namespace ElleVo.ConnectionService.Environmental.NetworkServices
{
    internal class EnvironmentalNetworkSubscriber : RemoteDataLink, ISubscriber<byte[]>
    {
        private readonly RemoteEnvironmental environmental;
        private readonly IWebServiceController webController;

        public EnvironmentalNetworkSubscriber(RemoteEnvironmental environmental, IWebServiceController webController)
        {
            this.environmental = environmental;
            this.webController = webController;
            webController.PubSubClient.Subscribe<byte[]>(environmental.Id, OnTopicPublished);
        }
        public override Guid Id => environmental.Id;
        public override string Name => environmental.Name;
        public override string Description => environmental.Description;

        public void OnTopicPublished(Guid topicId, byte[] args)
        {
            try
            {
                var state = EnvironmentalState.Parser.ParseFrom(args).FromDto();
                var stateModifiedTime = state.LastModified.UtcDateTime;
                // The message carries UTC time, which is converted to system time before the state
                // is stored.
                var systemUpdateTime = TimeController.SystemFromUtc(stateModifiedTime);
                environmental.UpdateState(systemUpdateTime, state);
                isLinkOk = true;
                failureCount = 0;
                lastUpateTime = systemUpdateTime;
                lastMessage = $"Updated @ {stateModifiedTime.ToTimeUserString()}";
            }
            catch
            {
                // A message that fails to parse or apply only raises the failure count; the link
                // flag, last update time and last message stay as they were.
                failureCount++;
            }
        }

        protected override void OnCleanup()
        {
            webController.PubSubClient.Unsubscribe(environmental.Id);
        }
    }
}
