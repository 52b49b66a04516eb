using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// A thread-safe buffer for storing a collection of observations.
    /// New observation are added to the buffer along with the system time that it was received.
    /// Observations stored in the buffer are "aged" on the basis of their timing so observation older than the <see cref="BufferInterval"/>
    /// are removed on each add.  Objects are retrieved from the buffer by calling either <see cref="Dequeue"/> to remove and return the 
    /// oldest object or <see cref="GetAll"/> to return a copy of all objects in the buffer.
    /// </summary>
    /// <typeparam name="T">The object type stored in the buffer.</typeparam>
    public class ObservationBuffer<T> where T : Observation
    {
        /// <summary>
        /// Oldest observation sits at the head, so aging in Add only ever has to look at the front
        /// of the queue.
        /// </summary>
        private readonly ConcurrentQueue<T> observations;

        public ObservationBuffer(TimeSpan bufferInterval)
        {
            observations = new ConcurrentQueue<T>();
            BufferInterval = bufferInterval;
        }

        /// <summary>
        /// The duration of data saved in the buffer is based on the arrival time of each object in the buffer.
        /// All buffered objects older than the duration of the buffer are dequeued and removed from the buffer.
        /// </summary>
        public TimeSpan BufferInterval { get; set; }

        public bool IsEmpty => observations.IsEmpty;

        public int Count => observations.Count;

        public TimeSpan LastDataTimeStamp { get; private set; }

        /// <summary>
        /// Add an observation to the buffer along with the current time.  Aged objects are removed from the buffer.
        /// </summary>
        /// <param name="value">The observation to be buffered.</param>
        public virtual void Add(T value)
        {
            // Null observations are ignored without error and do not update LastDataTimeStamp.
            if (value == null) return;

            // Enqueue the new observation if one was received
            observations.Enqueue(value);
            // Records the time of the latest added value, not the newest in the queue, so an
            // out-of-order add can move it backwards.
            LastDataTimeStamp = value.SystemTime;

            // Peek at the oldest observation in the queue
            while (observations.TryPeek(out var oldest))
            {
                // If the oldest observation is less than the buffer interval then stop dequeuing
                if (value.SystemTime - oldest.SystemTime <= BufferInterval) break;

                // If the oldest observation is greater than the buffer interval then dequeue it and continue
                if (!observations.TryDequeue(out oldest)) break;
            }
        }
        
        /// <summary>
        /// Dequeue the oldest observation from the buffer
        /// </summary>
        /// <returns></returns>
        public virtual T Dequeue()
        {
            return observations.TryDequeue(out var observation)? observation : null;
        }
        
        /// <summary>
        /// Get a list of all observations buffered
        /// </summary>
        /// <returns></returns>
        public virtual IList<T> GetAll()
        {
            // Returns a snapshot array, so later adds or dequeues do not change the returned list.
            return observations.ToArray();
        }
        public T[] ToArray()
        {
            return observations.ToArray();
        }

        public IEnumerable<T> GetEnumerable()
        {
            // Enumerating the live queue gives a moment-in-time view and does not throw if other
            // threads add meanwhile.
            return observations;
        }

        /// <summary>
        /// Empty the buffer
        /// </summary>
        public virtual void Clear()
        {
            // Drains item by item; items added by other threads during the loop may also be
            // removed.
            while (observations.TryDequeue(out _)) { }
        }
    }
}
