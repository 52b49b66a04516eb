// Stand-in for Caliburn.Micro 3.x: ConductorBase<T>, the base of all conductors.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    /// <summary>A base class for various implementations of <see cref="IConductor"/>.</summary>
    /// <typeparam name="T">The type that is being conducted.</typeparam>
    public abstract class ConductorBase<T> : Screen, IConductor, IParent<T> where T : class
    {
        private ICloseStrategy<T> closeStrategy;

        /// <summary>Gets or sets the close strategy.</summary>
        public ICloseStrategy<T> CloseStrategy
        {
            get { return closeStrategy ?? (closeStrategy = new DefaultCloseStrategy<T>()); }
            set { closeStrategy = value; }
        }

        void IConductor.DeactivateItem(object item, bool close)
        {
            DeactivateItem((T)item, close);
        }

        IEnumerable IParent.GetChildren()
        {
            return GetChildren();
        }

        /// <summary>Gets the children.</summary>
        public abstract IEnumerable<T> GetChildren();

        /// <summary>Activates the specified item.</summary>
        public abstract void ActivateItem(T item);

        /// <summary>Deactivates the specified item.</summary>
        /// <param name="item">The item to close.</param>
        /// <param name="close">Indicates whether or not to close the item after deactivating it.</param>
        public abstract void DeactivateItem(T item, bool close);

        /// <summary>Called by a subclass when an activation needs processing.</summary>
        /// <param name="item">The item on which activation was attempted.</param>
        /// <param name="success">if set to <c>true</c> activation was successful.</param>
        protected virtual void OnActivationProcessed(T item, bool success)
        {
        }

        /// <summary>Ensures that an item is ready to be activated: it becomes a child of this conductor.</summary>
        protected virtual T EnsureItem(T newItem)
        {
            if (newItem is IChild node && node.Parent != this)
            {
                node.Parent = this;
            }

            return newItem;
        }
    }
}
