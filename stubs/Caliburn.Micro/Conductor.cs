// Stand-in for Caliburn.Micro 3.x: Conductor<T>, a conductor of one item at a time, closing the previous one.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    /// <summary>An implementation of <see cref="IConductor"/> that holds on to and activates only one item at a time.</summary>
    public partial class Conductor<T> : ConductorBaseWithActiveItem<T> where T : class
    {
        /// <summary>Activates the specified item; the previous active item is closed first, if it may close.</summary>
        public override void ActivateItem(T item)
        {
            if (item != null && item.Equals(ActiveItem))
            {
                if (IsActive)
                {
                    ScreenExtensions.TryActivate(item);
                    OnActivationProcessed(item, true);
                }

                return;
            }

            CloseStrategy.Execute(new[] { ActiveItem }, (canClose, items) =>
            {
                if (canClose)
                {
                    ChangeActiveItem(item, true);
                }
                else
                {
                    OnActivationProcessed(item, false);
                }
            });
        }

        /// <summary>Deactivates the specified item.</summary>
        public override void DeactivateItem(T item, bool close)
        {
            if (item == null || !item.Equals(ActiveItem))
            {
                return;
            }

            CloseStrategy.Execute(new[] { ActiveItem }, (canClose, items) =>
            {
                if (canClose)
                {
                    ChangeActiveItem(default(T), close);
                }
            });
        }

        /// <summary>Called to check whether or not this instance can close.</summary>
        public override void CanClose(Action<bool> callback)
        {
            CloseStrategy.Execute(new[] { ActiveItem }, (canClose, items) => callback(canClose));
        }

        /// <summary>Called when activating.</summary>
        protected override void OnActivate()
        {
            ScreenExtensions.TryActivate(ActiveItem);
        }

        /// <summary>Called when deactivating.</summary>
        protected override void OnDeactivate(bool close)
        {
            ScreenExtensions.TryDeactivate(ActiveItem, close);
        }

        /// <summary>Gets the children.</summary>
        public override IEnumerable<T> GetChildren()
        {
            return new[] { ActiveItem };
        }
    }
}
