using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// The Observable observation buffer provides an observable observation collection.
    /// </summary>
    /// <typeparam name="T">The observation type.</typeparam>
    public class ObservableObservationBuffer<T> : IObservableObservationBuffer<T>, IDisposable
        where T : ISystemTime
    {
        private readonly ConcurrentQueue<T> cacheBuffer;
        private readonly Timer timer;
        private System.Windows.Threading.Dispatcher dispatcher;
        private TimeSpan updateInterval;

        /// <summary>
        /// Constructs an observable observation buffer.
        /// </summary>
        public ObservableObservationBuffer(TimeSpan updateInterval)
        {
            // This grabs the WPF application dispatcher, so construction requires
            // Application.Current to exist.
            dispatcher = System.Windows.Application.Current.Dispatcher;

            cacheBuffer = new ConcurrentQueue<T>();
            Items = new BindableCollection<T>();
            // Timer callbacks run on pool threads. The queue takes the items off those threads and
            // the collection only gets changed on the dispatcher.
            timer = new Timer(
                _ => OnTick(),
                null,
                updateInterval,
                updateInterval
            );
        }

        /// <summary>
        /// Gets the buffered observable observation collection.
        /// </summary>
        public BindableCollection<T> Items { get; }
        /// <summary>
        /// Gets or sets the duration of the observation to buffer.
        /// </summary>
        public TimeSpan BufferDuration { get; set; }

        /// <summary>
        /// Add an item to the buffer queue
        /// </summary>
        /// <param name="value">The item to be added to the queue</param>
        public void AddItem(T value)
        {
            // The null check only has an effect for reference types T.
            if (value == null)
            {
                return;
            }
            cacheBuffer.Enqueue(value);
        }

        private void OnTick()
        {
            try
            {
                UpdateData();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error clearing observable buffer" + ex);
            }
        }

        /// <summary>
        /// Updates the data stored and notifies observers.
        /// </summary>
        protected void UpdateData()
        {
            // Returning early on an empty queue also means that aged items don't get pruned until
            // new data arrives.
            if (cacheBuffer.IsEmpty)
            {
                return;
            }
            // The tick thread doesn't wait for the UI. The queue is drained inside the dispatcher
            // call.
            dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    // Notifications are held back during the batch, and a single Refresh follows,
                    // so bindings update once per tick.
                    Items.IsNotifying = false;
                    while (cacheBuffer.TryDequeue(out var result))
                    {
                        Items.Add(result);
                    }
                    // Items are removed from the front, which relies on arrival order being oldest
                    // first, so the pruning stops at the first young item.
                    while (Items.Count > 0 && Items[0].Age > BufferDuration)
                    {
                        Items.RemoveAt(0);
                    }
                }
                finally
                {
                    Items.IsNotifying = true;
                }
                Items.Refresh();
            });
        }

        /// <summary>
        /// Clear all items from the stored data.
        /// </summary>
        public void Clear()
        {
            if (cacheBuffer.IsEmpty)
            {
                return;
            }
            // Only the pending queue gets emptied. Items already shown in the collection stay.
            while (cacheBuffer.TryDequeue(out var result)) { }
        }

        /// <summary>
        /// Refresh the observation collection.
        /// </summary>
        public void Refresh()
        {
            Items.Refresh();
        }

        /// <summary>
        /// Dispose the buffer.
        /// </summary>
        public void Dispose()
        {
            timer.Dispose();
        }

        /// <summary>
        /// Gets or sets the update interval.
        /// </summary>
        public TimeSpan UpdateInterval
        {
            get => updateInterval;
            set
            {
                updateInterval = value;
                UpdateTimerInterval(updateInterval);
            }
        }

        private void UpdateTimerInterval(TimeSpan updateInterval)
        {
            // The interval is clamped to at least 0.1 s, so a zero or negative value can't make
            // the timer fire continuously.
            var interval = updateInterval.Clamp(TimeSpan.FromSeconds(0.1), TimeSpan.MaxValue);
            timer.Change(interval, interval);
        }
    }
}
