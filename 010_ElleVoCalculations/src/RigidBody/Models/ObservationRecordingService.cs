/*
 * Queues observations, each tagged with its data-source id, into a bounded in-memory channel that
 * one consumer reads through ObservationChannelReader.
 */
using System;
using System.Threading.Channels;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;

namespace ElleVo.Calculations.RigidBody.Models;

internal class ObservationRecordingService
{
    private readonly ILogger _logger;
    private readonly Channel<(Observation, Guid)> _observationDataChannel;
    
    public ObservationRecordingService(ILogger logger)
    {
        _logger = logger;
        // Once 5000 items are queued, DropOldest discards the oldest entry, so each TryWrite still
        // succeeds and callers never wait.
        var boundedChannelOptions = new BoundedChannelOptions(5000)
        {
            SingleReader = true,
            FullMode = BoundedChannelFullMode.DropOldest,
        };
        _observationDataChannel = Channel.CreateBounded<(Observation, Guid)>(boundedChannelOptions);
    }

    public ChannelReader<(Observation, Guid)> ObservationChannelReader => _observationDataChannel.Reader;

    public void QueueItem(Observation observation, Guid dataSourceId)
    {
        // Null observations are ignored without any log entry.
        if (observation is null)
        {
            return;
        }
        _observationDataChannel.Writer.TryWrite((observation, dataSourceId));
    }
}
