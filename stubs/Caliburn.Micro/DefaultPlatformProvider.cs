// Stand-in for Caliburn.Micro 3.x: DefaultPlatformProvider, the platform services when no UI platform is installed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>
    /// Default implementation for <see cref="IPlatformProvider"/> that does no platform enlightenment:
    /// UI thread work runs on the calling thread.
    /// </summary>
    public class DefaultPlatformProvider : IPlatformProvider
    {
        /// <inheritdoc />
        public virtual bool InDesignMode => false;

        /// <inheritdoc />
        public virtual void OnUIThread(Action action)
        {
            action();
        }

        /// <inheritdoc />
        public virtual object GetFirstNonGeneratedView(object view)
        {
            return view;
        }

        /// <inheritdoc />
        public virtual void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            handler(view);
        }

        /// <inheritdoc />
        public virtual void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            handler(view);
        }

        /// <inheritdoc />
        public virtual Action GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            if (viewModel is IChild child && child.Parent is IConductor conductor)
            {
                return () => conductor.CloseItem(viewModel);
            }

            foreach (var contextualView in views)
            {
                var viewType = contextualView.GetType();
                var closeMethod = viewType.GetMethod("Close", Type.EmptyTypes);
                if (closeMethod != null)
                {
                    return () =>
                    {
                        var isClosed = false;
                        if (dialogResult != null)
                        {
                            var resultProperty = viewType.GetProperty("DialogResult");
                            if (resultProperty != null)
                            {
                                resultProperty.SetValue(contextualView, dialogResult, null);
                                isClosed = true;
                            }
                        }

                        if (!isClosed)
                        {
                            closeMethod.Invoke(contextualView, null);
                        }
                    };
                }

                var isOpenProperty = viewType.GetProperty("IsOpen");
                if (isOpenProperty != null)
                {
                    return () => isOpenProperty.SetValue(contextualView, false, null);
                }
            }

            // TryClose requires a parent IConductor or a view with a Close method or IsOpen
            // property; without either there is nothing to close.
            return () => { };
        }
    }
}
