using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.AppCore
{
    /// <summary>
    /// A collection of MEF imports (usable with [ImportMany]) kept sorted by a key taken from each
    /// import, usually from its metadata. Imports with equal keys keep the order in which they were
    /// added.
    /// </summary>
    public class OrderingCollection<T, TMetadata> : ObservableCollection<Lazy<T, TMetadata>>
    {
        private readonly Func<Lazy<T, TMetadata>, object> keySelector;
        private readonly bool descending;

        public OrderingCollection(Func<Lazy<T, TMetadata>, object> keySelector, bool descending = false)
        {
            this.keySelector = keySelector ?? throw new ArgumentNullException(nameof(keySelector));
            this.descending = descending;
        }

        /// <summary>
        /// The index is ignored: every item goes after the last item whose key does not sort after
        /// its own.
        /// </summary>
        protected override void InsertItem(int index, Lazy<T, TMetadata> item)
        {
            var key = keySelector(item);
            var position = Count;
            while (position > 0 && Compare(keySelector(this[position - 1]), key) > 0)
            {
                position--;
            }

            base.InsertItem(position, item);
        }

        private int Compare(object left, object right)
        {
            var result = Comparer<object>.Default.Compare(left, right);
            return descending ? -result : result;
        }
    }
}
