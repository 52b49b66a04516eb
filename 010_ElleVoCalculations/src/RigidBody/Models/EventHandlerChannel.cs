/*
 * Buffers observations raised by a DataSource in a bounded channel so that a single consumer can
 * read them asynchronously. The constructor subscribes to NewObservation and each event writes to
 * the channel. Dispose unsubscribes and completes the writer, after which the reader finishes once
 * drained.
 */
using System;
using System.Threading.Channels;
using System.Threading.Tasks;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.Calculations.RigidBody.Models;

internal class EventHandlerChannel<T> : IDisposable where T : Observation
{
    private readonly Channel<T> _queue;

    public EventHandlerChannel(DataSource<T> dataSource, int capacity = 1000)
    {

        DataSource = dataSource;
        // With DropOldest, a full queue discards its oldest item, so the newest observations are
        // kept. SingleReader and SingleWriter require one reader and one event thread at a time.
        var options = new BoundedChannelOptions(capacity)
        {
            SingleReader = true,
            SingleWriter = true,
            FullMode = BoundedChannelFullMode.DropOldest
        };


        _queue = Channel.CreateBounded<T>(options);
        dataSource.NewObservation += OnObservation;
    }

    public DataSource<T> DataSource { get; }

    void OnObservation(object? sender, ObservationEventArgs<T> e)
    {
        // TryWrite does not block; after Dispose completes the writer, it returns false and the
        // observation is dropped.
        _queue.Writer.TryWrite(e.Observation);
    }

    // 可选：暴露消费端读取
    public Task Completion => _queue.Reader.Completion;
    public ChannelReader<T> Reader => _queue.Reader;

    public void Dispose()
    {
        // Unsubscribing first stops new writes before Complete marks the channel finished.
        DataSource.NewObservation -= OnObservation;
        _queue.Writer.Complete();
    }
}
