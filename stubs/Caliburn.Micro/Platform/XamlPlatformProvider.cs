// Stand-in for Caliburn.Micro 3.x: XamlPlatformProvider, the WPF platform services (UI dispatcher, view loading, closing windows).
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// A <see cref="IPlatformProvider"/> for WPF: UI thread work goes through the application's
    /// dispatcher; views report their Loaded and LayoutUpdated events.
    /// </summary>
    public class XamlPlatformProvider : DefaultPlatformProvider
    {
        private readonly Dispatcher dispatcher;

        /// <summary>Initializes a new instance of the <see cref="XamlPlatformProvider"/> class.</summary>
        public XamlPlatformProvider()
        {
            dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        /// <summary>Makes this the current platform provider, unless a WPF one already is.</summary>
        public static void EnsureInstalled()
        {
            if (!(PlatformProvider.Current is XamlPlatformProvider))
            {
                PlatformProvider.Current = new XamlPlatformProvider();
            }
        }

        /// <inheritdoc />
        public override bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        /// <inheritdoc />
        public override void OnUIThread(Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
                return;
            }

            Exception exception = null;
            Action method = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            };
            dispatcher.Invoke(method);

            if (exception != null)
            {
                throw new System.Reflection.TargetInvocationException("An error occurred while dispatching a call to the UI Thread", exception);
            }
        }

        /// <inheritdoc />
        public override object GetFirstNonGeneratedView(object view)
        {
            return View.GetFirstNonGeneratedView(view);
        }

        /// <inheritdoc />
        public override void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (view is FrameworkElement element)
            {
                View.ExecuteOnLoad(element, (s, e) => handler(s));
            }
        }

        /// <inheritdoc />
        public override void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (view is FrameworkElement element)
            {
                View.ExecuteOnLayoutUpdated(element, (s, e) => handler(s));
            }
        }
    }
}
