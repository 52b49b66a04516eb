using System.Collections.Concurrent;

namespace ElleVo.Common.Collections
{
    /// <summary>
    /// A concurrent queue that holds at most Size items: enqueuing beyond that drops the oldest.
    /// Enqueue hides the base method, so the limit applies only when called through this type.
    /// </summary>
    public class FixedSizedConcurrentQueue<T> : ConcurrentQueue<T>
    {
        private readonly object padlock = new object();
        private int size;

        public FixedSizedConcurrentQueue(int size)
        {
            this.size = size;
        }

        /// <summary>
        /// The most items kept. Lowering it drops the oldest items at once.
        /// </summary>
        public int Size
        {
            get => size;
            set
            {
                lock (padlock)
                {
                    size = value;
                    Trim();
                }
            }
        }

        public new void Enqueue(T item)
        {
            EnqueueAndReturnRemoved(item);
        }

        /// <summary>
        /// Enqueues the item and returns the oldest item dropped to keep within Size, or default
        /// when none was dropped.
        /// </summary>
        public T EnqueueAndReturnRemoved(T item)
        {
            lock (padlock)
            {
                base.Enqueue(item);
                return Trim();
            }
        }

        /// <summary>
        /// Removes and returns the most recently enqueued item, or default when the queue is empty.
        /// </summary>
        public T Pop()
        {
            lock (padlock)
            {
                var items = ToArray();
                Clear();
                if (items.Length == 0)
                {
                    return default(T);
                }

                for (var i = 0; i < items.Length - 1; i++)
                {
                    base.Enqueue(items[i]);
                }

                return items[items.Length - 1];
            }
        }

        public void Clear()
        {
            lock (padlock)
            {
                while (TryDequeue(out _))
                {
                }
            }
        }

        /// <summary>
        /// Dequeues until at most Size items remain; returns the last item dequeued, or default.
        /// </summary>
        private T Trim()
        {
            var removed = default(T);
            while (Count > size && TryDequeue(out var oldest))
            {
                removed = oldest;
            }

            return removed;
        }
    }
}
