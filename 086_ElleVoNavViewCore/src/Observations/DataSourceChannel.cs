/*
 * Buffers observations published by a DataSource<T> in a System.Threading.Channels queue so that a
 * consumer can read them asynchronously through Reader. The private constructor attaches
 * OnObservation to the source's NewObservation event, and each event writes one observation into
 * the channel. UpdateDataSource, Subscribe and Unsubscribe move or toggle that handler. Dispose
 * detaches the handler and completes the writer; Completion then finishes once the reader has
 * drained what remains.
 */
using System;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.Observations
{
    public class DataSourceChannel<T> : IDisposable where T : Observation
    {
        /// <summary>
        /// Do not create using constructor.  Use static create functions.
        /// </summary>
        public static DataSourceChannel<T> CreateBounded(DataSource<T> dataSource, int capacity, bool isSingleReader = true, bool isSingleWriter = true)
        {
            // When the queue is full, DropOldest discards the oldest queued observation so the
            // newest is always accepted; e.g. with capacity 2 holding A and B, the arrival of C
            // leaves B and C.
            var options = new BoundedChannelOptions(capacity)
            {
                SingleReader = isSingleReader,
                SingleWriter = isSingleWriter,
                FullMode = BoundedChannelFullMode.DropOldest
            };
            var queue = Channel.CreateBounded<T>(options);
            return new DataSourceChannel<T>(dataSource, queue);
        }

        public static DataSourceChannel<T> CreateUnbounded(DataSource<T> dataSource, int capacity, bool isSingleReader = true, bool isSingleWriter = true, bool subscribe = true)
        {
            // There is no limit, so observations pile up while the reader stalls.
            var options = new UnboundedChannelOptions()
            {
                SingleReader = isSingleReader,
                SingleWriter = isSingleWriter
            };
            var queue = Channel.CreateUnbounded<T>(options);
            // Unlike CreateBounded, this lets the caller defer subscription and call Subscribe
            // later.
            return new DataSourceChannel<T>(dataSource, queue, subscribe);
        }

        private readonly Channel<T> _queue;

        private DataSourceChannel(DataSource<T> dataSource, Channel<T> queue, bool subscribe = true)
        {
            DataSource = dataSource;
            _queue = queue;
            if (subscribe && DataSource != null)
            {
                DataSource.NewObservation += OnObservation;
            }
        }

		public DataSource<T> DataSource { get; private set; }

		/// <summary>
		/// Detaches the handler from the current source first. With a null argument it stops there,
		/// leaving DataSource pointing at the old, now unsubscribed source.
		/// </summary>
		public void UpdateDataSource(DataSource<T> dataSource, bool subscribe = true)
        {
            if (DataSource != null)
            {
                DataSource.NewObservation -= OnObservation;
            }
            if (dataSource == null)
            {
                return;
            }
            DataSource = dataSource;
            if (subscribe)
            {
                DataSource.NewObservation += OnObservation;
            }
        }

        /// <summary>
        /// Use when class has been created w/ subscribe = false and the client wants to subscribe later
        /// </summary>
        public void Subscribe()
        {
            if (DataSource == null)
            {
                return;
            }
            // Removing before adding keeps the handler attached exactly once, even if it was
            // already subscribed.
            DataSource.NewObservation -= OnObservation;
            DataSource.NewObservation += OnObservation;
        }

        /// <summary>
        /// Can only be used after the class has been created and then subscribed
        /// </summary>
        public void Unsubscribe()
        {
            if (DataSource != null)
            {
                DataSource.NewObservation -= OnObservation;
            }
        }

        private void OnObservation(object sender, Events.ObservationEventArgs<T> e)
        {
            // Once Dispose has completed the writer, TryWrite returns false and the observation is
            // silently dropped.
            _queue.Writer.TryWrite(e.Observation);
        }

        public Task Completion
        {
            get { return _queue.Reader.Completion; }
        }

        public ChannelReader<T> Reader
        {
            get { return _queue.Reader; }
        }

        public void Clear()
        {
            // Drains only the items buffered at this moment; observations that arrive concurrently
            // may remain.
            while (_queue.Reader.TryRead(out _)) 
            {
            }
        }

        public void Dispose()
        {
            if (DataSource != null)
            {
                DataSource.NewObservation -= OnObservation;
            }
            _queue.Writer.Complete();
        }
    }
}
