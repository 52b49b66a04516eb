/*
 * Tree node for guidance objects: each has a settable parent, children, a root, a flat list of all
 * items in its hierarchy and a path string. The Notify methods take added or removed items and
 * match the ItemAdded, ItemRemoved and ItemsRemoved events, next to Updated and ConfigChanged.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Guidance {
    public interface IGuidanceObject : IUniqueName, IRemovable, IDisposable {
        string Path { get; }
        IGuidanceObject Parent { get; set; }
        IEnumerable<IGuidanceObject> Children { get; }
        IEnumerable<IGuidanceObject> AllItemsInHierarchy { get; }
        IGuidanceObject Root { get; }
        bool IsSelectable { get; set; }

        event EventHandler<EventArgs<IGuidanceObject>> ItemAdded;
        event EventHandler<EventArgs<IGuidanceObject>> ItemRemoved;
        event EventHandler<EventArgs> Updated;
        event EventHandler<EventArgs> ConfigChanged;
        event EventHandler<ItemsRemovedEvent> ItemsRemoved;

        void NotifyAdded(IGuidanceObject item);
        void NotifyItemRemoved(IGuidanceObject item);
        void NotifyItemsRemoved(IEnumerable<IGuidanceObject> oldItems);
    }
}
