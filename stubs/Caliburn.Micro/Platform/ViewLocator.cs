// Stand-in for Caliburn.Micro 3.x: ViewLocator, finds a view model's view by the naming convention (…ViewModel → …View, ViewModels → Views).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>A strategy for determining which view to use for a given model.</summary>
    public static class ViewLocator
    {
        private static readonly List<Tuple<string, string, string>> namespaceMappings = new List<Tuple<string, string, string>>();

        /// <summary>
        /// Views of the view models in nsSource are looked for in nsTarget first, named by the view
        /// model's base name and viewSuffix.
        /// </summary>
        public static void AddNamespaceMapping(string nsSource, string nsTarget, string viewSuffix = "View")
        {
            namespaceMappings.Add(Tuple.Create(nsSource, nsTarget, viewSuffix));
        }

        /// <summary>Locates the view for the specified model instance; a view still cached by the model is reused.</summary>
        /// <param name="model">the model instance.</param>
        /// <param name="displayLocation">The control into which the view will be injected.</param>
        /// <param name="context">Some additional context used to select the proper view.</param>
        /// <returns>The view.</returns>
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            if (model is IViewAware viewAware && viewAware.GetView(context) is UIElement view)
            {
                // A window is shown once; it is never reused as the content of another host.
                if (!(view is Window))
                {
                    return view;
                }
            }

            return LocateForModelType(model.GetType(), displayLocation, context);
        }

        /// <summary>Locates the view for the specified model type.</summary>
        /// <returns>The view, or a TextBlock that says that no view was found.</returns>
        public static UIElement LocateForModelType(Type modelType, DependencyObject displayLocation, object context)
        {
            var viewType = LocateTypeForModelType(modelType, displayLocation, context);

            return viewType == null
                ? new TextBlock { Text = string.Format("Cannot find view for {0}.", modelType) }
                : GetOrCreateViewType(viewType);
        }

        /// <summary>Retrieves the view from the IoC container or tries to create it if not found.</summary>
        public static UIElement GetOrCreateViewType(Type viewType)
        {
            if (viewType.IsInterface || viewType.IsAbstract || !typeof(UIElement).IsAssignableFrom(viewType))
            {
                return new TextBlock { Text = string.Format("Cannot create {0}.", viewType.FullName) };
            }

            var view = (UIElement)Activator.CreateInstance(viewType);
            InitializeComponent(view);
            return view;
        }

        /// <summary>When a view does not contain a code-behind file, we need to automatically call InitializeCompoent.</summary>
        public static void InitializeComponent(object element)
        {
            var method = element.GetType().GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance);
            method?.Invoke(element, null);
        }

        /// <summary>
        /// Locates the view type based on the specified model type: the names that the convention
        /// gives are looked up in the model's assembly, then in <see cref="AssemblySource.Instance"/>.
        /// </summary>
        public static Type LocateTypeForModelType(Type modelType, DependencyObject displayLocation, object context)
        {
            var viewTypeName = modelType.FullName;
            if (viewTypeName == null)
            {
                return null;
            }

            var genericMark = viewTypeName.IndexOf('`');
            if (genericMark >= 0)
            {
                viewTypeName = viewTypeName.Substring(0, genericMark);
            }

            var assemblies = new List<Assembly> { modelType.Assembly };
            assemblies.AddRange(AssemblySource.Instance.Where(x => x != modelType.Assembly));

            foreach (var candidate in TransformName(viewTypeName, context))
            {
                foreach (var assembly in assemblies)
                {
                    var viewType = assembly.GetType(candidate, false);
                    if (viewType != null)
                    {
                        return viewType;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The names that the convention gives for a view model's full name: "…ViewModels.FooViewModel"
        /// becomes "…Views.FooView", then "…FooView" (the view beside the ViewModels folder), then
        /// "…ViewModels.FooView" (in its own namespace); with a context, "…Views.Foo.Context".
        /// </summary>
        public static IEnumerable<string> TransformName(string typeName, object context)
        {
            var lastDot = typeName.LastIndexOf('.');
            var ns = lastDot < 0 ? string.Empty : typeName.Substring(0, lastDot);
            var name = lastDot < 0 ? typeName : typeName.Substring(lastDot + 1);

            if (!name.EndsWith("ViewModel", StringComparison.Ordinal) || name.Length == "ViewModel".Length)
            {
                yield break;
            }

            var baseName = name.Substring(0, name.Length - "ViewModel".Length);

            foreach (var mapping in namespaceMappings.Where(m => m.Item1 == ns).ToList())
            {
                yield return mapping.Item2 + "." + baseName + (context == null ? mapping.Item3 : "." + context);
            }

            var namespaces = new List<string>();
            var segments = ns.Split('.');
            if (segments.Contains("ViewModels"))
            {
                namespaces.Add(string.Join(".", segments.Select(x => x == "ViewModels" ? "Views" : x)));
            }

            if (segments.Contains("ViewModels"))
            {
                namespaces.Add(string.Join(".", segments.Where(x => x != "ViewModels")));
            }

            if (segments.Contains("ViewModel"))
            {
                namespaces.Add(string.Join(".", segments.Select(x => x == "ViewModel" ? "View" : x)));
            }

            namespaces.Add(ns);

            foreach (var candidateNamespace in namespaces.Distinct())
            {
                var prefix = candidateNamespace.Length == 0 ? string.Empty : candidateNamespace + ".";
                if (context == null)
                {
                    yield return prefix + baseName + "View";
                }
                else
                {
                    yield return prefix + baseName + "." + context;
                }
            }
        }
    }
}
