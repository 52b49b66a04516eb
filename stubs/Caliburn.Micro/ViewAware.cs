// Stand-in for Caliburn.Micro 3.x: ViewAware, the base of view models that keep track of their views.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    /// <summary>A base implementation of <see cref="IViewAware"/> which is capable of caching views by context.</summary>
    public class ViewAware : PropertyChangedBase, IViewAware
    {
        /// <summary>The default view context.</summary>
        public static readonly object DefaultContext = new object();

        private readonly IDictionary<object, object> views = new Dictionary<object, object>();

        /// <summary>Raised when a view is attached.</summary>
        public event EventHandler<ViewAttachedEventArgs> ViewAttached = delegate { };

        /// <summary>The view cache for this instance, keyed by context.</summary>
        protected IDictionary<object, object> Views => views;

        void IViewAware.AttachView(object view, object context)
        {
            Views[context ?? DefaultContext] = view;

            var nonGeneratedView = PlatformProvider.Current.GetFirstNonGeneratedView(view);
            PlatformProvider.Current.ExecuteOnFirstLoad(nonGeneratedView, OnViewLoaded);
            OnViewAttached(nonGeneratedView, context);
            ViewAttached(this, new ViewAttachedEventArgs { View = nonGeneratedView, Context = context });

            if (!(this is IActivate activatable) || activatable.IsActive)
            {
                PlatformProvider.Current.ExecuteOnLayoutUpdated(nonGeneratedView, OnViewReady);
            }
            else
            {
                AttachViewReadyOnActivated(activatable, nonGeneratedView);
            }
        }

        private static void AttachViewReadyOnActivated(IActivate activatable, object nonGeneratedView)
        {
            var viewReference = new WeakReference(nonGeneratedView);
            EventHandler<ActivationEventArgs> handler = null;
            handler = (s, e) =>
            {
                ((IActivate)s).Activated -= handler;
                var view = viewReference.Target;
                if (view != null)
                {
                    PlatformProvider.Current.ExecuteOnLayoutUpdated(view, ((ViewAware)s).OnViewReady);
                }
            };
            activatable.Activated += handler;
        }

        /// <summary>Called when a view is attached.</summary>
        protected virtual void OnViewAttached(object view, object context)
        {
        }

        /// <summary>Called when an attached view's Loaded event fires.</summary>
        protected virtual void OnViewLoaded(object view)
        {
        }

        /// <summary>Called the first time the page's LayoutUpdated event fires after it is navigated to.</summary>
        protected virtual void OnViewReady(object view)
        {
        }

        /// <summary>Gets a view previously attached to this instance.</summary>
        public virtual object GetView(object context = null)
        {
            views.TryGetValue(context ?? DefaultContext, out var view);
            return view;
        }
    }
}
