using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ElleVo.Common.ViewModel
{
    /// <summary>
    /// An observable collection that takes many items at once and tells its listeners once,
    /// with a Reset notification, instead of once per item.
    /// </summary>
    public partial class AddRangeObservableCollection<T> : ObservableCollection<T>
    {
        public AddRangeObservableCollection()
        {
        }

        public AddRangeObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Appends the items in their order.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            Change(false, items, false);
        }

        /// <summary>
        /// Puts the items in front of the existing ones in reverse order, so that the last item
        /// given comes first.
        /// </summary>
        public void AddRangeReverse(IEnumerable<T> items)
        {
            Change(false, items, true);
        }

        /// <summary>
        /// Replaces the whole content with the items, in their order.
        /// </summary>
        public void Reset(IEnumerable<T> items)
        {
            Change(true, items, false);
        }

        /// <summary>
        /// Replaces the whole content with the items in reverse order.
        /// </summary>
        public void ReverseReset(IEnumerable<T> items)
        {
            Change(true, items, true);
        }

        private void Change(bool clear, IEnumerable<T> items, bool reverse)
        {
            CheckReentrancy();

            // Copied first, so that items computed from this collection are read before it changes.
            var list = items?.ToList() ?? new List<T>();
            if (!clear && list.Count == 0)
            {
                return;
            }

            if (clear)
            {
                Items.Clear();
            }

            foreach (var item in list)
            {
                if (reverse)
                {
                    Items.Insert(0, item);
                }
                else
                {
                    Items.Add(item);
                }
            }

            TrimToMaxCount(reverse);

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
