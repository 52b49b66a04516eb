using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.Common.Collections
{
    /// <summary>
    /// An observable view of a plain list: it starts with the list's items, and every change made
    /// through it (add, insert, remove, replace, move, clear) is made to the list as well.
    /// </summary>
    public class ObservableCollectionProxy<T> : ObservableCollection<T>
    {
        private readonly IList<T> source;

        public ObservableCollectionProxy(IList<T> source)
            : base(source)
        {
            this.source = source;
        }

        protected override void InsertItem(int index, T item)
        {
            source.Insert(index, item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            source.RemoveAt(index);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            source[index] = item;
            base.SetItem(index, item);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            T item = source[oldIndex];
            source.RemoveAt(oldIndex);
            source.Insert(newIndex, item);
            base.MoveItem(oldIndex, newIndex);
        }

        protected override void ClearItems()
        {
            source.Clear();
            base.ClearItems();
        }
    }
}
