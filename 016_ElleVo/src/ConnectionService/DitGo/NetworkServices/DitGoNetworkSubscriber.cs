/*
 * Mirrors a remote DitGo by subscribing to its Id topic. Each payload is decoded into a
 * CalculationState and passed to the RemoteDitGo with its timestamp converted to local system
 * time. When the remote DitGo raises MarkCableBodyTrigger, an empty message goes out on the
 * derived mark-request topic that the publisher listens to. Link status fields record success or
 * count failures.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;
using Google.Protobuf;
using DtoDitGoState = ElleVo.NavViewCore.Protobuf.State.DitGoState;

namespace ElleVo.ConnectionService.DitGo.NetworkServices
{
	internal class DitGoNetworkSubscriber : RemoteDataLink, ISubscriber<byte[]>
	{
		private readonly RemoteDitGo ditGo;
		private readonly IWebServiceController webController;

		/// <summary>
		/// The topic id comes from the DitGo Id plus a fixed name, so publisher and subscriber
		/// derive the same topic without exchanging it.
		/// </summary>
		public static Guid GenerateMarkCableBodyRequestId(DitGo towedBody)
		{
			return GuidUtility.Create(towedBody.Id, "MarkCableBody");
		}

		public DitGoNetworkSubscriber(RemoteDitGo ditGo, IWebServiceController webController)
		{
			this.ditGo = ditGo;
			this.webController = webController;

			webController.PubSubClient.Subscribe<byte[]>(ditGo.Id, OnTopicPublished);
			ditGo.MarkCableBodyTrigger += OnMarkCableBodyTrigger;
		}
		public override Guid Id => ditGo.Id;
		public override string Name => ditGo.Name;
		public override string Description => ditGo.Description;

		public void OnTopicPublished(Guid topicId, byte[] args)
		{
			try
			{
				var dto = DtoDitGoState.Parser.ParseFrom(args);
				var state = dto.FromDto();
				var lastUpdateUtc = state.LastModified.UtcDateTime;
				// The sender's LastModified is converted into local system time before it is
				// stored as the update time.
				var topicUpdatedAt = TimeController.SystemFromUtc(lastUpdateUtc);

				ditGo.UpdateState(topicUpdatedAt, state);

				// A successful update marks the link healthy and resets the failure count.
				isLinkOk = true;
				failureCount = 0;
				lastUpateTime = topicUpdatedAt;
				lastMessage = $"Updated @ {(lastUpdateUtc.ToTimeUserString())}";
			}
			catch
			{
				// A payload that fails to parse or apply leaves the state unchanged and only
				// raises the failure count.
				failureCount++;
			}
		}

		private void OnMarkCableBodyTrigger(object sender, EventArgs e)
		{
			try
			{
				// The payload is empty because the topic alone carries the request.
				webController.PubSubClient.Publish(GenerateMarkCableBodyRequestId(ditGo), Array.Empty<byte>());
				isLinkOk = true;
				failureCount = 0;
				lastUpateTime = TimeController.SystemNow;
				lastMessage = "Send mark cable body request";
			}
			catch
			{
				failureCount++;
			}
		}

		protected override void OnCleanup()
		{
			webController.PubSubClient.Unsubscribe(ditGo.Id);
			ditGo.MarkCableBodyTrigger -= OnMarkCableBodyTrigger;
		}
	}
}
