using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ElleVo.Common.Collections
{
    /// <summary>
    /// A first-in first-out queue that reports its changes, so a chart or list can bind to it:
    /// items are added at the end and taken from the front. Like ObservableCollection it is not
    /// thread-safe: change it on the thread its view binds on.
    /// </summary>
    public class ObservableQueue<T> : IReadOnlyCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Queue<T> queue;

        public ObservableQueue()
        {
            queue = new Queue<T>();
        }

        /// <summary>
        /// Starts empty with room for <paramref name="capacity"/> items; the queue still grows
        /// beyond it.
        /// </summary>
        public ObservableQueue(int capacity)
        {
            queue = new Queue<T>(capacity);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count => queue.Count;

        /// <summary>
        /// Adds the item at the end.
        /// </summary>
        public virtual void Enqueue(T item)
        {
            queue.Enqueue(item);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, queue.Count - 1));
        }

        /// <summary>
        /// Removes and returns the oldest item; an empty queue throws InvalidOperationException,
        /// as Queue does.
        /// </summary>
        public T Dequeue()
        {
            var item = queue.Dequeue();
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, 0));
            return item;
        }

        public void Clear()
        {
            queue.Clear();
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return queue.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged(NotifyCollectionChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            CollectionChanged?.Invoke(this, e);
        }
    }
}
