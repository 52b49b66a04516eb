/*
 * Gives a caller single frames from a video channel on request. EnableAsync subscribes this object
 * to the channel's player, and OnNext ignores the frames that arrive. GetFrame asks the player for
 * one frame, waiting 100 ms unless given a timeout. Disable, which Cleanup and Dispose both call,
 * drops the subscription and calls NoObsStop while the channel is in use.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.VideoCommon;
using MFORMATSLib;

namespace ElleVo.Video.Models
{
	/// <summary>
	/// periodically get the current frame and perform some action on it
	/// </summary>
	class FrameGrabber : IObserver<MFFrame>, IDisposable
	{
		private readonly VideoChannel channel;
		private IDisposable frameSubscription;


		public FrameGrabber(VideoChannel channel)
		{
			this.channel = channel;
		}

		public async Task EnableAsync()
		{
			frameSubscription = await channel.Player.SubscribeAsync(this, true);
		}

		public void Disable()
		{
			frameSubscription?.Dispose();
			frameSubscription = null;
			if (channel.IsInUse)
				channel.Player.NoObsStop();
		}

		public Frame GetFrame(TimeSpan? timeout = null)
		{
			return channel.Player.RequestFrame(timeout ?? TimeSpan.FromMilliseconds(100));
		}

		public void OnNext(MFFrame frame)
		{
			//No-op
		}

		public void OnError(Exception error)
		{
			//No-op
		}

		public void OnCompleted()
		{
			//No-op
		}

		public void Cleanup()
		{
			Disable();
		}

		public void Dispose()
		{
			Disable();
		}
	}
}
