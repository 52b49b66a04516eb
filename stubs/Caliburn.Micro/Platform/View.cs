// Stand-in for Caliburn.Micro 3.x: View, the attached properties that compose a view model's view into a XAML host (cal:View.Model).
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Caliburn.Micro
{
    /// <summary>Hosts attached properties related to view models.</summary>
    public static class View
    {
        /// <summary>A dependency property which allows the framework to track whether a certain element has already been created by the framework.</summary>
        public static readonly DependencyProperty IsGeneratedProperty =
            DependencyProperty.RegisterAttached("IsGenerated", typeof(bool), typeof(View), new PropertyMetadata(false));

        /// <summary>A dependency property for attaching a model to the UI: its view is located, bound and shown as the host's content.</summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        /// <summary>A dependency property for assigning a context to a particular portion of the UI.</summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.RegisterAttached("Context", typeof(object), typeof(View), new PropertyMetadata(null, OnContextChanged));

        /// <summary>Gets the model.</summary>
        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        /// <summary>Sets the model.</summary>
        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        /// <summary>Gets the context.</summary>
        public static object GetContext(DependencyObject d)
        {
            return d.GetValue(ContextProperty);
        }

        /// <summary>Gets whether the element was created by the framework.</summary>
        public static bool GetIsGenerated(DependencyObject d)
        {
            return (bool)d.GetValue(IsGeneratedProperty);
        }

        /// <summary>Executes the handler immediately if the element is loaded, otherwise wires it to the Loaded event.</summary>
        /// <returns>true if the handler was executed immediately; false otherwise</returns>
        public static bool ExecuteOnLoad(FrameworkElement element, RoutedEventHandler handler)
        {
            if (element.IsLoaded)
            {
                handler(element, new RoutedEventArgs());
                return true;
            }

            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                handler(s, e);
            };
            element.Loaded += loaded;
            return false;
        }

        /// <summary>Executes the handler the next time the elements's LayoutUpdated event fires.</summary>
        public static void ExecuteOnLayoutUpdated(FrameworkElement element, EventHandler handler)
        {
            EventHandler onLayoutUpdate = null;
            onLayoutUpdate = (s, e) =>
            {
                element.LayoutUpdated -= onLayoutUpdate;
                handler(element, e);
            };
            element.LayoutUpdated += onLayoutUpdate;
        }

        /// <summary>Used to retrieve the root, non-framework-created view (the content of a generated window or popup).</summary>
        public static object GetFirstNonGeneratedView(object view)
        {
            if (!(view is DependencyObject dependencyObject))
            {
                return view;
            }

            if (GetIsGenerated(dependencyObject))
            {
                if (dependencyObject is ContentControl contentControl)
                {
                    return contentControl.Content;
                }

                if (dependencyObject is Popup popup)
                {
                    return popup.Child;
                }

                var type = dependencyObject.GetType();
                var contentProperty = type.GetCustomAttributes(typeof(ContentPropertyAttribute), true)
                    .OfType<ContentPropertyAttribute>()
                    .FirstOrDefault() ?? new ContentPropertyAttribute("Content");

                return type.GetProperty(contentProperty.Name)?.GetValue(dependencyObject, null);
            }

            return dependencyObject;
        }

        private static void OnModelChanged(DependencyObject targetLocation, DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue == args.NewValue)
            {
                return;
            }

            if (args.NewValue != null)
            {
                var context = GetContext(targetLocation);
                var view = ViewLocator.LocateForModel(args.NewValue, targetLocation, context);

                SetContentProperty(targetLocation, view);
                ViewModelBinder.Bind(args.NewValue, view, context);
            }
            else
            {
                SetContentProperty(targetLocation, null);
            }
        }

        private static void OnContextChanged(DependencyObject targetLocation, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            var model = GetModel(targetLocation);
            if (model == null)
            {
                return;
            }

            var view = ViewLocator.LocateForModel(model, targetLocation, e.NewValue);

            SetContentProperty(targetLocation, view);
            ViewModelBinder.Bind(model, view, e.NewValue);
        }

        private static void SetContentProperty(object targetLocation, object view)
        {
            // A view that is reused from the model's cache leaves its previous host first.
            if (view is FrameworkElement frameworkElement && frameworkElement.Parent != null && frameworkElement.Parent != targetLocation)
            {
                SetContentPropertyCore(frameworkElement.Parent, null);
            }

            SetContentPropertyCore(targetLocation, view);
        }

        private static void SetContentPropertyCore(object targetLocation, object view)
        {
            try
            {
                var type = targetLocation.GetType();
                var contentProperty = type.GetCustomAttributes(typeof(ContentPropertyAttribute), true)
                    .OfType<ContentPropertyAttribute>()
                    .FirstOrDefault() ?? new ContentPropertyAttribute("Content");

                type.GetProperty(contentProperty.Name)?.SetValue(targetLocation, view, null);
            }
            catch (TargetInvocationException)
            {
                // The host refuses the content (e.g. a panel's Children); the view stays unhosted.
            }
        }
    }
}
