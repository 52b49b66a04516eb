/*
 * Wraps a Channel as a subscriber queue and links such queues into a lock-free singly linked list
 * through each node's _next field. The caller holds the list head and passes it by ref. Combine
 * pushes a queue at the head, Remove unlinks one, Count walks the list and WriteAll broadcasts one
 * message to every linked queue with a non-blocking write. Each consumer reads its own queue, and
 * Dispose completes the writer so readers drain what is left and then finish.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.Observations
{
    public class ChannelQueue<T> : IAsyncEnumerable<T>, IDisposable
    {
        /// <summary>
        /// Link to the next subscriber, set by Combine and always read with Volatile.Read by the
        /// list walks.
        /// </summary>
        ChannelQueue<T> _next;
        private readonly Channel<T> _queue;
        public ChannelQueue(Channel<T> queue) { _queue = queue; }

        public Task Completion => _queue.Reader.Completion;
        public ChannelReader<T> Reader => _queue.Reader;

        public void Dispose()
        {
            // Completing the writer does not unlink the queue, so Remove must still be called;
            // later writes to it fail and are dropped.
            _queue.Writer.Complete();
        }

        void Write(in T value)
        {
            // The TryWrite result is ignored, so a refused write, for example on a completed
            // channel, is lost for this queue alone.
            _queue.Writer.TryWrite(value);
        }

        public ValueTask<T> ReadAsync(CancellationToken cancellationToken = default(CancellationToken))
            => _queue.Reader.ReadAsync(cancellationToken);

        public bool TryRead(out T item) => _queue.Reader.TryRead(out item);

        public bool TryGetCount(out int count)
        {
            var reader = _queue.Reader;
            if (reader.CanCount)
            {
                count = reader.Count;
                return true;
            }
            count = 0;
            return false;
        }

        public IAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default(CancellationToken))
        {
            return ReadAllAsync(cancellationToken);
            async IAsyncEnumerator<T> ReadAllAsync([System.Runtime.CompilerServices.EnumeratorCancellation]
                CancellationToken ct = default)
            {
                var reader = _queue.Reader;
                // Ends once the channel is completed and empty; each wake-up drains every buffered
                // item before waiting again.
                while (await reader.WaitToReadAsync(ct).ConfigureAwait(false))
                    while (reader.TryRead(out var item))
                        yield return item;
            }
        }
        public static void Combine(ref ChannelQueue<T> head, ChannelQueue<T> queue)
        {
            if (queue == null) return;
            ChannelQueue<T> oldHead;
            do
            {
                oldHead = Volatile.Read(ref head);
                // _next is set before the exchange so the node is fully linked once it becomes the
                // head; if another thread moved the head, the loop re-reads and retries.
                queue._next = oldHead;
            } while (Interlocked.CompareExchange(ref head, queue, oldHead) != oldHead);
        }
        public static void Remove(ref ChannelQueue<T> head, ChannelQueue<T> queue)
        {
            if (queue == null) return;
            bool trim;
            do
            {
                var oldHead = Volatile.Read(ref head);
                if (oldHead == null) return; // nothing to remove

                if (oldHead == queue)
                {
                    trim = true; // trim the head
                    if (Interlocked.CompareExchange(ref head, Volatile.Read(ref oldHead._next), oldHead) == oldHead)
                        return;
                }
                else
                {
                    var prev = oldHead;
                    var next = Volatile.Read(ref prev._next);
                    trim = false;
                    while (next != null)
                    {
                        if (next == queue)
                        {
                            trim = true; // trim internal
                            if (Interlocked.CompareExchange(ref prev._next, Volatile.Read(ref next._next), next) ==
                                next) return;
                            // A failed inner exchange restarts the search from the current head
                            // because trim is true; a walk that finds no match leaves trim false
                            // and changes nothing.
                            break;
                        }
                        prev = next;
                        next = Volatile.Read(ref prev._next);
                    }
                }
            } while (trim);
        }

        public static int Count(ref ChannelQueue<T> head)
        {
            int count = 0;
            var tmp = Volatile.Read(ref head);
            while (tmp != null)
            {
                count++;
                tmp = Volatile.Read(ref tmp._next);
            }
            return count;
        }

        public static void WriteAll(ref ChannelQueue<T> head, in T message)
        {
            var tmp = Volatile.Read(ref head);
            while (tmp != null)
            {
                // Queues receive the message in list order, newest subscriber first, since Combine
                // pushes at the head.
                tmp.Write(message);
                tmp = Volatile.Read(ref tmp._next);
            }
        }
    }
}
