// Stand-in for Caliburn.Micro 3.x: BindableCollection<T>, an ObservableCollection that changes on the UI thread.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Caliburn.Micro
{
    /// <summary>
    /// A implementation of <see cref="IObservableCollection{T}"/> that is also an
    /// <see cref="ObservableCollection{T}"/>; every change is marshalled to the UI thread.
    /// </summary>
    public class BindableCollection<T> : ObservableCollection<T>, IObservableCollection<T>
    {
        /// <summary>Initializes a new instance of <see cref="BindableCollection{T}"/>.</summary>
        public BindableCollection()
        {
            IsNotifying = true;
        }

        /// <summary>Initializes a new instance of <see cref="BindableCollection{T}"/> with the items.</summary>
        public BindableCollection(IEnumerable<T> collection) : base(collection)
        {
            IsNotifying = true;
        }

        /// <summary>Enables/disables property change notification.</summary>
        public bool IsNotifying { get; set; }

        /// <summary>Notifies subscribers of the property change.</summary>
        public virtual void NotifyOfPropertyChange(string propertyName)
        {
            if (IsNotifying)
            {
                Execute.OnUIThread(() => OnPropertyChanged(new PropertyChangedEventArgs(propertyName)));
            }
        }

        /// <summary>Raises a change notification indicating that all bindings should be refreshed.</summary>
        public void Refresh()
        {
            Execute.OnUIThread(() =>
            {
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        /// <summary>Inserts the item to the specified position.</summary>
        protected override sealed void InsertItem(int index, T item)
        {
            Execute.OnUIThread(() => InsertItemBase(index, item));
        }

        /// <summary>Exposes the base implementation of the <see cref="InsertItem"/> function.</summary>
        protected virtual void InsertItemBase(int index, T item)
        {
            base.InsertItem(index, item);
        }

        /// <summary>Sets the item at the specified position.</summary>
        protected override sealed void SetItem(int index, T item)
        {
            Execute.OnUIThread(() => SetItemBase(index, item));
        }

        /// <summary>Exposes the base implementation of the <see cref="SetItem"/> function.</summary>
        protected virtual void SetItemBase(int index, T item)
        {
            base.SetItem(index, item);
        }

        /// <summary>Removes the item at the specified position.</summary>
        protected override sealed void RemoveItem(int index)
        {
            Execute.OnUIThread(() => RemoveItemBase(index));
        }

        /// <summary>Exposes the base implementation of the <see cref="RemoveItem"/> function.</summary>
        protected virtual void RemoveItemBase(int index)
        {
            base.RemoveItem(index);
        }

        /// <summary>Clears the items contained by the collection.</summary>
        protected override sealed void ClearItems()
        {
            Execute.OnUIThread(ClearItemsBase);
        }

        /// <summary>Exposes the base implementation of the <see cref="ClearItems"/> function.</summary>
        protected virtual void ClearItemsBase()
        {
            base.ClearItems();
        }

        /// <summary>Raises the CollectionChanged event, unless notification is suspended.</summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (IsNotifying)
            {
                base.OnCollectionChanged(e);
            }
        }

        /// <summary>Raises the PropertyChanged event, unless notification is suspended.</summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (IsNotifying)
            {
                base.OnPropertyChanged(e);
            }
        }

        /// <summary>Adds the range; one Reset notification is raised at the end.</summary>
        public virtual void AddRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                var previousNotificationSetting = IsNotifying;
                IsNotifying = false;
                var index = Count;
                foreach (var item in items)
                {
                    InsertItemBase(index, item);
                    index++;
                }
                IsNotifying = previousNotificationSetting;

                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        /// <summary>Removes the range; one Reset notification is raised at the end.</summary>
        public virtual void RemoveRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                var previousNotificationSetting = IsNotifying;
                IsNotifying = false;
                foreach (var item in items)
                {
                    var index = IndexOf(item);
                    if (index >= 0)
                    {
                        RemoveItemBase(index);
                    }
                }
                IsNotifying = previousNotificationSetting;

                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }
    }
}
