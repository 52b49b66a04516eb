using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ElleVo.Common.Collections
{
    /// <summary>
    /// A linked list that reports its changes, for views that show the newest items first and
    /// drop the oldest from the end. Like ObservableCollection it is not thread-safe: change it
    /// on the thread its view binds on.
    /// </summary>
    public class ObservableLinkedList<T> : IReadOnlyCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly LinkedList<T> list;

        public ObservableLinkedList()
        {
            list = new LinkedList<T>();
        }

        /// <summary>
        /// Holds the items in the order they are enumerated.
        /// </summary>
        public ObservableLinkedList(IEnumerable<T> items)
        {
            list = new LinkedList<T>(items);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count => list.Count;

        public void AddFirst(T item)
        {
            list.AddFirst(item);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, 0));
        }

        /// <summary>
        /// Removes and returns the last item; an empty list returns default.
        /// </summary>
        public T PopLast()
        {
            if (list.Count == 0)
            {
                return default(T);
            }

            var item = list.Last.Value;
            var index = list.Count - 1;
            list.RemoveLast();
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return item;
        }

        public void Clear()
        {
            list.Clear();
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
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
