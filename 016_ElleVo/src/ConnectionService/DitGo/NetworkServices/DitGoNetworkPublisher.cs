/*
 * Publishes a local DitGo's calculation state over pub-sub as protobuf bytes on a topic equal to
 * the DitGo's Id. Publishing is throttled to at most one queued job per UpdateInterval. The class
 * also listens on a mark-request topic derived from the same Id and calls MarkCableBody when a
 * remote subscriber sends a request there. OnCleanup detaches both the state handler and the topic
 * subscription.
 */
using System;
using System.Threading;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.DitGo.Events;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;
using Google.Protobuf;

namespace ElleVo.ConnectionService.DitGo.NetworkServices
{
	internal class DitGoNetworkPublisher : PublishingDataLink, ISubscriber<byte[]>
	{
		private readonly IWebServiceController webController;
		private readonly LocalDitGo ditGo;
		/// <summary>
		/// Derived with the subscriber's own generator, so both ends compute the same topic from
		/// the DitGo Id.
		/// </summary>
		private readonly Guid markCableBodyRequestId;

		public DitGoNetworkPublisher(LocalDitGo ditGo, IWebServiceController webController)
			: base(webController.JobRunner)
		{
			this.webController = webController;
			this.ditGo = ditGo;
			markCableBodyRequestId = DitGoNetworkSubscriber.GenerateMarkCableBodyRequestId(ditGo);
			lastUpdateTime = TimeSpan.Zero;

			UpdateInterval = DefaultMinPublishInterval;

			webController.PubSubClient.Subscribe<byte[]>(markCableBodyRequestId, OnTopicPublished);
			ditGo.StateChanged += OnStateChanged;
		}
		public override Guid Id => ditGo.Id;
		public override string Name => ditGo.Name;
		public override string Description => ditGo.Description;

		private static readonly TimeSpan DefaultMinPublishInterval = TimeSpan.FromSeconds(1);
		/// <summary>
		/// Throttle example with a 1 s interval: events at 0.0, 0.4 and 1.1 s queue jobs only at
		/// 0.0 and 1.1; the 0.4 s change is not sent until a later event passes the check.
		/// </summary>
		public void OnStateChanged(object sender, EventArgs e)
		{
			var systemTimeNow = TimeController.SystemNow;
			if (systemTimeNow - lastUpdateTime >= UpdateInterval)
			{
				AddJob(PublishData);
				lastMessage = $"Publish state.";
				// Calculate updated lastUpdateTime value 
				lastUpdateTime = systemTimeNow;
				nextUpdateTime = lastUpdateTime + UpdateInterval;

			}
		}

		/// <summary>
		/// Reads the DitGo's current state when the job runs, not the state at the time of the
		/// event, so the newest state is what gets sent.
		/// </summary>
		private void PublishData(CancellationToken token)
		{
			var state = ditGo.State;
			if (state == null)
			{
				return;
			}

			// Sent on the DitGo's Id topic, which the network subscriber listens to.
			webController.PubSubClient.Publish(ditGo.Id, state.ToDto().ToByteArray());
		}

		public void OnTopicPublished(Guid id, byte[] args)
		{
			try
			{
				// Messages on any other topic are ignored.
				if (id != DitGoNetworkSubscriber.GenerateMarkCableBodyRequestId(ditGo))
				{
					return;
				}

				ditGo.MarkCableBody();
				lastMessage = "Mark cable body";
				lastUpdateTime = TimeController.SystemNow;
			}
			catch
			{
				// Failures are only counted; the exception is swallowed, so one bad request does
				// not stop later ones.
				failureCount++;
			}

		}

		protected override void OnCleanup()
		{
			ditGo.StateChanged -= OnStateChanged;
			webController.PubSubClient.Unsubscribe(markCableBodyRequestId);
		}
	}
}
