// Stand-in for Caliburn.Micro 3.x: ScreenExtensions, lifecycle helpers for screens and conductors.
using System;

namespace Caliburn.Micro
{
    /// <summary>Hosts extension methods for <see cref="IScreen"/> classes.</summary>
    public static class ScreenExtensions
    {
        /// <summary>Activates the item if it implements <see cref="IActivate"/>, otherwise does nothing.</summary>
        public static void TryActivate(object potentialActivatable)
        {
            (potentialActivatable as IActivate)?.Activate();
        }

        /// <summary>Deactivates the item if it implements <see cref="IDeactivate"/>, otherwise does nothing.</summary>
        public static void TryDeactivate(object potentialDeactivatable, bool close)
        {
            (potentialDeactivatable as IDeactivate)?.Deactivate(close);
        }

        /// <summary>Closes the specified item.</summary>
        public static void CloseItem(this IConductor conductor, object item)
        {
            conductor.DeactivateItem(item, true);
        }

        /// <summary>Activates a child whenever the specified parent is activated.</summary>
        public static void ActivateWith(this IActivate child, IActivate parent)
        {
            var childReference = new WeakReference(child);
            EventHandler<ActivationEventArgs> handler = null;
            handler = (s, e) =>
            {
                var activatable = (IActivate)childReference.Target;
                if (activatable == null)
                {
                    ((IActivate)s).Activated -= handler;
                }
                else
                {
                    activatable.Activate();
                }
            };
            parent.Activated += handler;
        }

        /// <summary>Deactivates a child whenever the specified parent is deactivated.</summary>
        public static void DeactivateWith(this IDeactivate child, IDeactivate parent)
        {
            var childReference = new WeakReference(child);
            EventHandler<DeactivationEventArgs> handler = null;
            handler = (s, e) =>
            {
                var deactivatable = (IDeactivate)childReference.Target;
                if (deactivatable == null)
                {
                    ((IDeactivate)s).Deactivated -= handler;
                }
                else
                {
                    deactivatable.Deactivate(e.WasClosed);
                }
            };
            parent.Deactivated += handler;
        }

        /// <summary>Activates and Deactivates a child whenever the specified parent is Activated or Deactivated.</summary>
        public static void ConductWith<TChild, TParent>(this TChild child, TParent parent)
            where TChild : IActivate, IDeactivate
            where TParent : IActivate, IDeactivate
        {
            child.ActivateWith(parent);
            child.DeactivateWith(parent);
        }
    }
}
