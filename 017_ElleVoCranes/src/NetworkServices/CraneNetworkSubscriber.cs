/*
 * Receives crane data published under a remote crane's Id and applies it to the local crane model,
 * while tracking link health. The constructor subscribes to the topic. OnTopicPublished converts
 * each DTO, updates the crane position, marks the link OK and resets the failure count. Any
 * exception only increments failureCount. OnCleanup unsubscribes by the same Id.
 */
using ElleVo.Cranes.Models;
using ElleVo.Common.Time;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;
using System;

namespace ElleVo.Cranes.NetworkServices
{
    /// <summary>
    /// Data link subscriber for Crane.
    /// </summary>
    class CraneNetworkSubscriber : RemoteDataLink, ISubscriber<CraneDataDTO>
    {
        private readonly RemoteCrane crane;
        private readonly IWebServiceController webController;

        public CraneNetworkSubscriber(RemoteCrane crane, IWebServiceController webController) : base()
        {
            this.crane = crane;
            this.webController = webController;
            // Subscribes under crane.Id, the same key the publisher uses, so messages can arrive
            // as soon as this returns.
            webController.PubSubClient.Subscribe<CraneDataDTO>(crane.Id, OnTopicPublished);
        }

        public override Guid Id
        {
            get
            {
                return crane.Id;
            }
        }

        public override string Name
        {
            get
            {
                return crane.Name;
            }
        }

        public override string Description
        {
            get
            {
                return crane.Description;
            }
        }

        public void OnTopicPublished(Guid topicId, CraneDataDTO args)
        {
            try
            {
                // Payloads for another crane are ignored and leave the link state unchanged. A
                // null payload throws here and counts as a failure.
                if (args.Id == crane.Id)
                {
                    // The timestamp is the local receive time, not a time carried in the message.
                    var updateTime = TimeController.SystemNow;
                    crane.Crane.UpdateCranePosition(updateTime, args.FromDTO());
                    isLinkOk = true;
                    failureCount = 0;
                    lastUpateTime = updateTime;
                    lastMessage = "Updated ..";
                }
            }
            catch
            {
                // Conversion or update errors only raise the count, and isLinkOk is not changed
                // here.
                failureCount++;
            }
        }

        protected override void OnCleanup()
        {
            webController.PubSubClient.Unsubscribe(crane.Id);
        }
    }
}
