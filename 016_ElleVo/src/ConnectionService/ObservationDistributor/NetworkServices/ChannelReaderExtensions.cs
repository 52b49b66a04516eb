/*
 * Regroups items read from a channel into arrays, one array per timer tick. A background loop
 * reads input items into a shared list under a lock. A timer swaps that list for a new one each
 * period and writes the old contents to a bounded output channel. Ticks with no items still write
 * an empty array.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace ElleVo.ConnectionService.ObservationDistributor.NetworkServices
{
    internal static class ChannelReaderExtensions
    {
        public static ChannelReader<T[]> BatchByPeriod<T>(this ChannelReader<T> input, TimeSpan period, CancellationToken token = default)
        {
            List<T> batch = new();
            object gate = new();
            // Holds at most ten batches; if the reader falls behind, the oldest waiting batch is
            // dropped so the newest can be written.
            var channel = Channel.CreateBounded<T[]>(new BoundedChannelOptions(10)
            {
                SingleReader = true,
                FullMode = BoundedChannelFullMode.DropOldest
            });

            var writer = channel.Writer;
            Timer timer = new((obj) =>
            {
                T[] arr;
                lock (gate)
                    arr = Interlocked.Exchange(ref batch, new()).ToArray();
                writer.TryWrite(arr);
            }, null, TimeSpan.Zero, period);
            // The loop ends when the token is canceled or ReadAsync throws, for example when the
            // input channel completes. The continuation then stops the timer and completes the
            // output, passing on any exception.
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    T item = await input.ReadAsync(token);
                    lock (gate)
                        batch.Add(item);
                }
            }, token).ContinueWith(t =>
            {
                timer.Dispose();
                writer.TryComplete(t.Exception);
            });

            return channel;
        }
    }
}
