/*
 * Keeps a time window of items in arrival order in a concurrent queue. Add trims the oldest
 * entries against the newest item's SystemTime, and readers take snapshots or drain the queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations {
    public class TimedStampedBuffer<T> where T : ISystemTime {
        private readonly ConcurrentQueue<T> observations;

        public TimedStampedBuffer(TimeSpan bufferInterval) {
            observations = new ConcurrentQueue<T>();
            BufferInterval = bufferInterval;
        }

        public TimeSpan BufferInterval { get; set; }

        public bool IsEmpty { get { return observations.IsEmpty; } }
        public int Count { get { return observations.Count; } }

        public TimeSpan LastDataTimeStamp { get; private set; }

        public virtual void Add(T value) {
            if (value == null)
                return;

            observations.Enqueue(value);
            LastDataTimeStamp = value.SystemTime;

            // Drops items from the front while the newest item is more than BufferInterval later
            // than the oldest. With a 10 s interval and items at 0 s and 5 s, adding an item at 12
            // s removes the 0 s item (12 s apart) and keeps the 5 s item (7 s apart).
            while(observations.TryPeek(out T first) && value.SystemTime - first.SystemTime > BufferInterval && observations.TryDequeue(out T last)) {
            }
        }

        public virtual T Dequeue() {
            return observations.TryDequeue(out T item) ? item : default(T);
        }

        public virtual IList<T> GetAll() {
            return observations.ToArray();
        }


        public T[] ToArray() => observations.ToArray();

        public virtual void Clear() {
            while(observations.TryDequeue(out T item)) {
            }
        }
    }


}
