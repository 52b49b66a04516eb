/*
 * Store of guidance objects with add, remove and clear, lookups across all items by type or by
 * Guid, and events for additions and removals.
 */
using ElleVo.Common.Events;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ElleVo.NavViewCore.Test.Cad")]
namespace ElleVo.NavViewCore.Guidance {
    public interface IGuidanceObjectService {
        IEnumerable<IGuidanceObject> Items { get; }

        IEnumerable<IGuidanceObject> AllItems { get; }
        IEnumerable<T> AllGuidanceObjectsOfType<T>() where T : IGuidanceObject;
        T FindGuidanceObject<T>(Guid id) where T : IGuidanceObject;

        void AddItem(IGuidanceObject item);
        void RemoveItem(IGuidanceObject item);
        void Clear();

        event EventHandler<ItemsRemovedEvent> ItemsRemoved;
        event EventHandler<EventArgs<IGuidanceObject>> ItemsAdded;
    }
}
