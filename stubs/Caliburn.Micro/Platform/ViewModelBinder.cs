// Stand-in for Caliburn.Micro 3.x: ViewModelBinder, joins a view to its view model (DataContext, view attachment, name conventions).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>Binds a view to a view model.</summary>
    public static class ViewModelBinder
    {
        /// <summary>Indicates whether or not the conventions have already been applied to the view.</summary>
        public static readonly DependencyProperty ConventionsAppliedProperty =
            DependencyProperty.RegisterAttached("ConventionsApplied", typeof(bool), typeof(ViewModelBinder), null);

        /// <summary>
        /// Binds the specified viewModel to the view: the view's DataContext becomes the view model,
        /// the view is attached to an <see cref="IViewAware"/> view model, and (once per view) its
        /// named elements are bound by convention: an element named like a public method invokes it
        /// on the element's default event (guarded by "Can" + name), an element named like a property
        /// binds it through the element's default property ("A_B" names the path A.B).
        /// </summary>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            XamlPlatformProvider.EnsureInstalled();

            if (view is FrameworkElement frameworkElement)
            {
                frameworkElement.DataContext = viewModel;
            }

            if (viewModel is IViewAware viewAware)
            {
                viewAware.AttachView(view, context);
            }

            if ((bool)view.GetValue(ConventionsAppliedProperty))
            {
                return;
            }

            if (!(View.GetFirstNonGeneratedView(view) is FrameworkElement element))
            {
                return;
            }

            var viewModelType = viewModel.GetType();
            var namedElements = GetNamedElements(element);

            var unmatched = BindActions(namedElements, viewModel);
            BindProperties(unmatched, viewModelType);

            view.SetValue(ConventionsAppliedProperty, true);
        }

        /// <summary>Attaches the view model's public methods to the elements of the same name.</summary>
        /// <returns>The elements that were not matched to a method.</returns>
        private static List<FrameworkElement> BindActions(IList<FrameworkElement> namedElements, object viewModel)
        {
            var unmatched = namedElements.ToList();

            foreach (var method in viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.IsSpecialName || method.IsGenericMethodDefinition)
                {
                    continue;
                }

                var foundControl = unmatched.FirstOrDefault(x => x.Name == method.Name);
                if (foundControl == null)
                {
                    continue;
                }

                unmatched.Remove(foundControl);

                var convention = ConventionManager.GetElementConvention(foundControl.GetType());
                if (convention?.EventName != null)
                {
                    ActionBinding.Attach(foundControl, convention.EventName, viewModel, method, namedElements);
                }
            }

            return unmatched;
        }

        /// <summary>Binds the elements to the view model's properties of the same name.</summary>
        private static void BindProperties(IEnumerable<FrameworkElement> namedElements, Type viewModelType)
        {
            foreach (var element in namedElements)
            {
                var cleanName = element.Name.Trim('_');
                var parts = cleanName.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }

                var property = viewModelType.GetPropertyCaseInsensitive(parts[0]);
                var interpretedViewModelType = viewModelType;

                for (var i = 1; i < parts.Length && property != null; i++)
                {
                    interpretedViewModelType = property.PropertyType;
                    property = interpretedViewModelType.GetPropertyCaseInsensitive(parts[i]);
                }

                if (property == null)
                {
                    continue;
                }

                var convention = ConventionManager.GetElementConvention(element.GetType());
                convention?.ApplyBinding(interpretedViewModelType, cleanName.Replace('_', '.'), property, element, convention);
            }
        }

        /// <summary>
        /// The named elements of a view, found through the logical tree; the inside of a nested
        /// UserControl (another view) and of item templates is not part of the scope.
        /// </summary>
        private static IList<FrameworkElement> GetNamedElements(FrameworkElement root)
        {
            var descendants = new List<FrameworkElement>();
            var visited = new HashSet<DependencyObject>();
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);

            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (!visited.Add(current))
                {
                    continue;
                }

                if (current is FrameworkElement currentElement && !string.IsNullOrEmpty(currentElement.Name))
                {
                    descendants.Add(currentElement);
                }

                if (current is UserControl && !ReferenceEquals(current, root))
                {
                    continue;
                }

                foreach (var child in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                {
                    queue.Enqueue(child);
                }

                if (current is HeaderedContentControl headered && headered.Header is DependencyObject header)
                {
                    queue.Enqueue(header);
                }

                if (current is HeaderedItemsControl headeredItems && headeredItems.Header is DependencyObject itemsHeader)
                {
                    queue.Enqueue(itemsHeader);
                }

                if (current is FrameworkElement withContextMenu && withContextMenu.ContextMenu != null)
                {
                    queue.Enqueue(withContextMenu.ContextMenu);
                }
            }

            return descendants;
        }
    }
}
