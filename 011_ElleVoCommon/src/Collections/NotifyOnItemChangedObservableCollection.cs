/*
 * Collects list changes and item property changes into one SomethingChanged event. Each item's
 * PropertyChanged is subscribed as the item enters the collection and unsubscribed as it leaves,
 * so only items currently held are watched. List changes come through OnCollectionChanged with the
 * collection as sender.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ElleVo.Common.Collections
{
    /// <summary>
    /// An observable collection that also watches its items: SomethingChanged is raised when the
    /// list changes (add, insert, remove, replace, move, clear) and when a property of an item in
    /// it changes.
    /// </summary>
    public class NotifyOnItemChangedObservableCollection<T> : ObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        public event EventHandler SomethingChanged;

        protected override void InsertItem(int index, T item)
        {
            Subscribe(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before base removes it, because afterwards it can no longer be
            // reached to detach its handler.
            Unsubscribe(this[index]);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            Unsubscribe(this[index]);
            Subscribe(item);
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            // Every item is detached first, since the Reset notification raised by base.ClearItems
            // lists no removed items.
            foreach (T item in this)
            {
                Unsubscribe(item);
            }

            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            SomethingChanged?.Invoke(this, e);
        }

        private void Subscribe(T item)
        {
            if (item != null)
            {
                item.PropertyChanged += OnItemPropertyChanged;
            }
        }

        private void Unsubscribe(T item)
        {
            if (item != null)
            {
                item.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender here is the item, not the collection, so handlers must not assume one
            // sender type.
            SomethingChanged?.Invoke(sender, e);
        }
    }
}
