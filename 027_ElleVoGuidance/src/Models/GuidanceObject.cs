/*
 * Models a node in a tree of guidance items that wraps an IUniqueName, taking its Id and Name from
 * it and linking to a parent and a lock-guarded list of children. Children are attached through
 * CreateAndAddChild, AddChild or InsertChild, which set the child's Parent so Path and Root can
 * walk upward. Added and removed notifications climb the Parent chain until they reach a node with
 * subscribers, so one handler on an ancestor sees changes anywhere beneath it. Selection raises a
 * property change only when its value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.Guidance.Models
{
    [DebuggerDisplay("{Id} {Path}")]
    public class GuidanceObject : BindableObject, IGuidanceObject
    {
        public GuidanceObject(IUniqueName item)
        {
            // A null item throws ArgumentNullException, so every node has an item for Id and Name
            // to read from.
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            syncLock = new object();

            children = new List<IGuidanceObject>();

            Item = item;
        }

        /// <summary>
        /// Wraps the category name in a UniqueCategory and goes through the IUniqueName
        /// constructor, so the same null check and setup apply.
        /// </summary>
        public GuidanceObject(string topLevelCategory)
            : this(new UniqueCategory(topLevelCategory))
        {
        }

        /// <summary>
        /// Guards the children list; Children, AddChild, RemoveChild and InsertChild all take it.
        /// </summary>
        object syncLock;
        IUniqueName item;
        List<IGuidanceObject> children;
        bool isSelected;

        /// <summary>
        /// Replacing Item changes the Id and Name this node reports, since both read through it,
        /// and raises no property change.
        /// </summary>
        public IUniqueName Item { get { return item; } set { item = value; } }

        public string Description { get; set; }

        #region IUniqueName Member

        public Guid Id
        {
            get { return item.Id; }
        }

        public string Name
        {
            get { return item.Name; }
            set
            {
                NotifyOfPropertyChange(() => Name);
                NotifyOfPropertyChange(() => Path);
            }
        }

        /// <summary>
        /// Joins this node's name and its ancestors' names with "/" but stops before the top node,
        /// so the root's name never appears: for Root &gt; A &gt; B, B's Path is "A/B" and A's is
        /// "A". An ancestor with a null name shows as "--".
        /// </summary>
        public string Path
        {
            get
            {
                string fullPath = Name;

                for (var ancestor = Parent; ancestor != null; ancestor = ancestor.Parent)
                {
                    if (ancestor.Parent == null)
                    {
                        break;
                    }

                    fullPath = (ancestor.Name ?? "--") + "/" + fullPath;
                }

                return fullPath;
            }
        }

        #endregion

        public IGuidanceObject Parent { get; set; }

        /// <summary>
        /// Returns an array snapshot taken under the lock, so callers can enumerate while other
        /// threads add or remove children.
        /// </summary>
        public IEnumerable<IGuidanceObject> Children
        {
            get
            {
                lock (syncLock)
                {
                    return children.ToArray(); // copy to guarantee no changes
                }
            }
        }

        /// <summary>
        /// Yields lazily in depth-first pre-order: this node first, then each child's whole subtree
        /// in turn, each level reading its own snapshot of Children.
        /// </summary>
        public IEnumerable<IGuidanceObject> AllItemsInHierarchy 
        {
            get
            {
                yield return this;

                foreach (var c in Children)
                {
                    foreach (var ancestor in c.AllItemsInHierarchy)
                    {
                        yield return ancestor;
                    }
                }
            }
        }

        /// <summary>
        /// Follows Parent recursively to the node that has no parent; a top-level node returns
        /// itself.
        /// </summary>
        public IGuidanceObject Root
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.Root;
                }

                return this;
            }
        }

        public virtual bool IsSelectable { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// The child's name is built with this node's Id as its namespace. If a child with the same
        /// Id is already present, AddChild skips it and the returned object stays detached with a
        /// null Parent.
        /// </summary>
        public GuidanceObject CreateAndAddChild(string staticName, string displayName = null, string description = null)
        {
            GuidanceObject result = new GuidanceObject(UniqueName.CreateForNamespace(Id, staticName, displayName, description));

            AddChild(result);

            return result;
        }

        public void AddChild(GuidanceObject item)
        {
            var canBeAdded = false;

            // The Id check, parent assignment, list add and added notification all run under the
            // lock, so added handlers execute while it is held. A duplicate Id adds nothing and
            // raises nothing.
            lock (syncLock)
            {
                if (children.All(s => s.Id != item.Id))
                {
                    item.Parent = this;
                    children.Add(item);
                    canBeAdded = true;
                }

                if (canBeAdded)
                {
                    NotifyAdded(item);
                }
            }
        }

        public void RemoveChild(IGuidanceObject item)
        {
            var removed = false;

            // Parent is cleared before the lookup, whether or not the list holds item. The removed
            // notification is raised outside the lock, and only when the list actually held item.
            item.Parent = null;

            lock (syncLock)
            {
                removed = children.Remove(item);
            }

            if (removed)
            {
                NotifyItemRemoved(item);
            }
        }

        /// <summary>
        /// Inserts under the lock without the Id check or added notification that AddChild
        /// performs. An index outside 0..Count makes List.Insert throw ArgumentOutOfRangeException.
        /// </summary>
        public void InsertChild(int index, GuidanceObject item)
        {
            item.Parent = this;
            lock (syncLock)
            {
                children.Insert(index, item);
            }
        }

        public event EventHandler<System.EventArgs> Updated;

        public void NotifyUpdated()
        {            
            // The delegate is copied to a local before the null check so an unsubscribe in between
            // cannot null it. Handler exceptions are swallowed, and NotifyConfigChanged below
            // follows the same pattern.
            var ea = Updated;
            if (ea != null)
            {
                try
                {
                    ea(this, System.EventArgs.Empty);
                }
                catch { }
            }
        }

        public event EventHandler<System.EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {      
            var ea = ConfigChanged;
            if (ea != null)
            {
                try
                {
                    ea(this, System.EventArgs.Empty);
                }
                catch { }
            }
        }

        public event EventHandler<EventArgs<IGuidanceObject>> ItemRemoved;

        /// <summary>
        /// With no ItemRemoved subscriber here, the call is forwarded to Parent and recurses upward
        /// until a node has subscribers or the chain ends. That node raises the event with itself
        /// as sender. Exceptions from forwarded calls are swallowed, but a handler on the starting
        /// node throws to the caller.
        /// </summary>
        public virtual void NotifyItemRemoved(IGuidanceObject item)
        {
            var fwd = this as IGuidanceObject;

            if (ItemRemoved == null)
            {
                fwd = fwd.Parent;
                if (fwd == null)
                {
                    return;
                }

                try
                {
                    fwd.NotifyItemRemoved(item);
                }
                catch { }
            }
            else
            {
                ItemRemoved(this,
                    new Common.Events.EventArgs<IGuidanceObject>(item));
            }
        }

        public event EventHandler<ItemsRemovedEvent> ItemsRemoved;

        public virtual void NotifyItemsRemoved(IEnumerable<IGuidanceObject> oldItems)
        {
            // Null or empty oldItems stop here. Otherwise the call climbs the Parent chain the
            // same way NotifyItemRemoved does.
            if (oldItems == null || !oldItems.Any())
            {
                return;
            }

            var fwd = this as IGuidanceObject;

            if (ItemsRemoved == null)
            {
                fwd = fwd.Parent;
                if (fwd == null)
                {
                    return;
                }

                try
                {
                    fwd.NotifyItemsRemoved(oldItems);
                }
                catch { }
            }
            else
            {
                ItemsRemoved(this, new ItemsRemovedEvent(oldItems));
            }
        }

        public event EventHandler<EventArgs<IGuidanceObject>> ItemAdded;

        /// <summary>
        /// Climbs the Parent chain like NotifyItemRemoved. When called from AddChild, every
        /// forwarded call runs while the originating node's lock is held.
        /// </summary>
        public void NotifyAdded(IGuidanceObject item)
        {
            var fwd = this as IGuidanceObject;

            if (ItemAdded == null)
            {
                fwd = fwd.Parent;
                if (fwd == null)
                {
                    return;
                }

                try
                {
                    fwd.NotifyAdded(item);
                }
                catch { }
            }
            else
            {
                ItemAdded(this,
                    new Common.Events.EventArgs<IGuidanceObject>(item));
            }
        }

        #region IDisposable Member

        /// <summary>
        /// Only ItemsRemoved subscribers are dropped, and the other events keep theirs. OnDispose
        /// lets derived types add their own cleanup.
        /// </summary>
        public void Dispose()
        {
            ItemsRemoved = null;

            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }

        #endregion

        public event EventHandler<System.EventArgs> Removing;
        public void NotifyAttemptingRemoval()
        {
            // Raised without a local copy or catch, so handler exceptions reach the caller.
            if (Removing != null)
            {
                Removing(this, System.EventArgs.Empty);
            }
        }
    }
}
