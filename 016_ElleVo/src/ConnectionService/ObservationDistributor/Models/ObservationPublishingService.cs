/*
 * Buffers observations with their data-source id in a bounded channel of 500 entries for a single
 * reader. When the channel is full the oldest entry is dropped, so writers never block and the
 * newest observations survive. Null observations are ignored.
 */
using ElleVo.NavViewCore.Observations;
using System;
using System.Threading.Channels;

namespace ElleVo.ConnectionService.ObservationDistributor.Models
{
	internal class ObservationPublishingService
	{
		private readonly Microsoft.Extensions.Logging.ILogger logger;
		private readonly Channel<(Observation observation, Guid dataSourceId)> observationDataChannel;

		public ObservationPublishingService(Microsoft.Extensions.Logging.ILogger logger)
		{
			this.logger = logger;
			var channelOptions = new BoundedChannelOptions(500) { SingleReader = true, FullMode = BoundedChannelFullMode.DropOldest };
			observationDataChannel = Channel.CreateBounded<(Observation observation, Guid dataSourceId)>(channelOptions);
		}

		public ChannelReader<(Observation observation, Guid dataSourceId)> ObservationChannelReader => observationDataChannel.Reader;

		public void QueueItem(Observation observation, Guid dataSourceId)
		{
			if (observation == null)
				return;

			// TryWrite is used so queueing never waits on the reader.
			observationDataChannel.Writer.TryWrite((observation, dataSourceId));
		}
	}
}
