using System;
using System.Collections.Generic;
using ElleVo.Common.Events;

namespace ElleVo.Common.Interfaces
{
    /// <summary>
    /// A model holding a list of items, which raises Added and Removed as items enter and leave it.
    /// </summary>
    public interface IAddRemoveModel<T>
    {
        event EventHandler<EventArgs<T>> Added;

        event EventHandler<EventArgs<T>> Removed;

        IList<T> Items { get; }

        void Add(T item);

        void Remove(T item);
    }
}
