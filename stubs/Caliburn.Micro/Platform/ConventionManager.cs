// Stand-in for Caliburn.Micro 3.x: ConventionManager, binds named elements to the view model's properties by convention.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace Caliburn.Micro
{
    /// <summary>
    /// Used to configure the conventions used by the framework to apply bindings: a named element
    /// whose name matches a view model property is bound to it through the element's default property.
    /// </summary>
    internal static class ConventionManager
    {
        private static readonly Dictionary<Type, ElementConvention> ElementConventions = new Dictionary<Type, ElementConvention>();

        /// <summary>Converts from a boolean to <see cref="Visibility"/>.</summary>
        public static IValueConverter BooleanToVisibilityConverter = new BooleanToVisibilityConverter();

        private static DataTemplate defaultItemTemplate;
        private static DataTemplate defaultHeaderTemplate;

        /// <summary>The default DataTemplate used for ItemsControls when required: it shows each item's view.</summary>
        public static DataTemplate DefaultItemTemplate => defaultItemTemplate ?? (defaultItemTemplate = (DataTemplate)XamlReader.Parse(
            "<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
            "xmlns:cal='clr-namespace:Caliburn.Micro;assembly=Caliburn.Micro'>" +
            "<ContentControl cal:View.Model=\"{Binding}\" VerticalContentAlignment=\"Stretch\" HorizontalContentAlignment=\"Stretch\" IsTabStop=\"False\" />" +
            "</DataTemplate>"));

        /// <summary>The default DataTemplate used for Headered controls when required: the item's display name.</summary>
        public static DataTemplate DefaultHeaderTemplate => defaultHeaderTemplate ?? (defaultHeaderTemplate = (DataTemplate)XamlReader.Parse(
            "<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
            "<TextBlock Text=\"{Binding DisplayName, Mode=TwoWay}\" />" +
            "</DataTemplate>"));

        static ConventionManager()
        {
            AddElementConvention<UIElement>(UIElement.VisibilityProperty, "Visibility", "MouseLeftButtonUp");
            AddElementConvention<FrameworkElement>(FrameworkElement.DataContextProperty, "DataContext", "Loaded");
            AddElementConvention<UserControl>(UIElement.VisibilityProperty, "DataContext", "Loaded");
            AddElementConvention<Image>(Image.SourceProperty, "Source", "Loaded");
            AddElementConvention<ToggleButton>(ToggleButton.IsCheckedProperty, "IsChecked", "Click");
            AddElementConvention<ButtonBase>(FrameworkElement.DataContextProperty, "DataContext", "Click");
            AddElementConvention<TextBox>(TextBox.TextProperty, "Text", "TextChanged");
            AddElementConvention<TextBlock>(TextBlock.TextProperty, "Text", "DataContextChanged");
            AddElementConvention<RichTextBox>(FrameworkElement.DataContextProperty, "DataContext", "TextChanged");
            AddElementConvention<PasswordBox>(null, "Password", "PasswordChanged").GetBindableProperty = element => null;
            AddElementConvention<Label>(ContentControl.ContentProperty, "Content", "DataContextChanged");
            AddElementConvention<Slider>(RangeBase.ValueProperty, "Value", "ValueChanged");
            AddElementConvention<Expander>(Expander.IsExpandedProperty, "IsExpanded", "Expanded");
            AddElementConvention<Shape>(UIElement.VisibilityProperty, "DataContext", "MouseLeftButtonUp");
            AddElementConvention<Window>(FrameworkElement.DataContextProperty, "DataContext", "Loaded");
            AddElementConvention<DatePicker>(DatePicker.SelectedDateProperty, "SelectedDate", "SelectedDateChanged");
            AddElementConvention<MenuItem>(ItemsControl.ItemsSourceProperty, "DataContext", "Click");
            AddElementConvention<Menu>(ItemsControl.ItemsSourceProperty, "DataContext", "Click");
            AddElementConvention<ToolBar>(ItemsControl.ItemsSourceProperty, "DataContext", "Loaded");
            AddElementConvention<StatusBar>(ItemsControl.ItemsSourceProperty, "DataContext", "Loaded");
            AddElementConvention<ToolBarTray>(FrameworkElement.DataContextProperty, "DataContext", "Loaded");

            AddElementConvention<ItemsControl>(ItemsControl.ItemsSourceProperty, "DataContext", "Loaded")
                .ApplyBinding = (viewModelType, path, property, element, convention) =>
                {
                    if (!SetBindingWithoutBindingOrValueOverwrite(viewModelType, path, property, element, convention, ItemsControl.ItemsSourceProperty))
                    {
                        return false;
                    }

                    ApplyItemTemplate((ItemsControl)element, property);
                    return true;
                };

            AddElementConvention<Selector>(ItemsControl.ItemsSourceProperty, "SelectedItem", "SelectionChanged")
                .ApplyBinding = (viewModelType, path, property, element, convention) =>
                {
                    if (!SetBindingWithoutBindingOrValueOverwrite(viewModelType, path, property, element, convention, ItemsControl.ItemsSourceProperty))
                    {
                        return false;
                    }

                    ConfigureSelectedItem(element, Selector.SelectedItemProperty, viewModelType, path);
                    ApplyItemTemplate((ItemsControl)element, property);
                    return true;
                };

            AddElementConvention<TreeView>(ItemsControl.ItemsSourceProperty, "SelectedItem", "SelectedItemChanged")
                .ApplyBinding = (viewModelType, path, property, element, convention) =>
                {
                    if (!SetBindingWithoutBindingOrValueOverwrite(viewModelType, path, property, element, convention, ItemsControl.ItemsSourceProperty))
                    {
                        return false;
                    }

                    ApplyItemTemplate((ItemsControl)element, property);
                    return true;
                };

            AddElementConvention<TabControl>(ItemsControl.ItemsSourceProperty, "ItemsSource", "SelectionChanged")
                .ApplyBinding = (viewModelType, path, property, element, convention) =>
                {
                    if (!SetBindingWithoutBindingOrValueOverwrite(viewModelType, path, property, element, convention, ItemsControl.ItemsSourceProperty))
                    {
                        return false;
                    }

                    var tabControl = (TabControl)element;
                    if (tabControl.ContentTemplate == null && tabControl.ContentTemplateSelector == null && property.PropertyType.IsGenericType)
                    {
                        var itemType = property.PropertyType.GetGenericArguments().First();
                        if (!itemType.IsValueType && !typeof(string).IsAssignableFrom(itemType))
                        {
                            tabControl.ContentTemplate = DefaultItemTemplate;
                        }
                    }

                    ConfigureSelectedItem(element, Selector.SelectedItemProperty, viewModelType, path);

                    if (string.IsNullOrEmpty(tabControl.DisplayMemberPath))
                    {
                        ApplyHeaderTemplate(tabControl, TabControl.ItemTemplateProperty, TabControl.ItemTemplateSelectorProperty, viewModelType);
                    }

                    return true;
                };

            AddElementConvention<TabItem>(ContentControl.ContentProperty, "DataContext", "DataContextChanged");

            AddElementConvention<ContentControl>(ContentControl.ContentProperty, "DataContext", "Loaded").GetBindableProperty = foundControl =>
            {
                var element = (ContentControl)foundControl;

                // Caliburn.Micro returns null here only while its static OverwriteContent setting
                // is false, which is its default. This stub has no such setting, so content that
                // is a DependencyObject always blocks the convention binding.
                if (element.Content is DependencyObject)
                {
                    return null;
                }

                var useViewModel = element.ContentTemplate == null && element.ContentTemplateSelector == null;
                return useViewModel ? View.ModelProperty : ContentControl.ContentProperty;
            };
        }

        private static ElementConvention AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            var convention = new ElementConvention
            {
                ElementType = typeof(T),
                GetBindableProperty = element => bindableProperty,
                ParameterProperty = parameterProperty,
                EventName = eventName,
            };
            ElementConventions[typeof(T)] = convention;
            return convention;
        }

        /// <summary>Gets an element convention for the provided element type, or that of its nearest base type.</summary>
        public static ElementConvention GetElementConvention(Type elementType)
        {
            while (elementType != null)
            {
                if (ElementConventions.TryGetValue(elementType, out var convention))
                {
                    return convention;
                }

                elementType = elementType.BaseType;
            }

            return null;
        }

        /// <summary>Determines whether a particular dependency property already has a binding on the provided element.</summary>
        public static bool HasBinding(FrameworkElement element, DependencyProperty property)
        {
            return BindingOperations.GetBindingBase(element, property) != null;
        }

        /// <summary>Creates a binding and sets it on the element, guarding against pre-existing bindings.</summary>
        public static bool SetBindingWithoutBindingOverwrite(Type viewModelType, string path, PropertyInfo property,
            FrameworkElement element, ElementConvention convention, DependencyProperty bindableProperty)
        {
            if (bindableProperty == null || HasBinding(element, bindableProperty))
            {
                return false;
            }

            SetBinding(viewModelType, path, property, element, convention, bindableProperty);
            return true;
        }

        /// <summary>Creates a binding and sets it on the element, guarding against pre-existing bindings and pre-existing values.</summary>
        public static bool SetBindingWithoutBindingOrValueOverwrite(Type viewModelType, string path, PropertyInfo property,
            FrameworkElement element, ElementConvention convention, DependencyProperty bindableProperty)
        {
            if (bindableProperty == null || HasBinding(element, bindableProperty))
            {
                return false;
            }

            if (element.GetValue(bindableProperty) != null)
            {
                return false;
            }

            SetBinding(viewModelType, path, property, element, convention, bindableProperty);
            return true;
        }

        /// <summary>
        /// Caliburn.Micro exposes the binding mode, value converter, string format, validation and
        /// update-trigger steps as public static delegates that an application can replace. Here
        /// they are fixed private methods and cannot be customized.
        /// </summary>
        private static void SetBinding(Type viewModelType, string path, PropertyInfo property,
            FrameworkElement element, ElementConvention convention, DependencyProperty bindableProperty)
        {
            var binding = new Binding(path);

            ApplyBindingMode(binding, property);
            ApplyValueConverter(binding, bindableProperty, property);
            ApplyStringFormat(binding, convention, property);
            ApplyValidation(binding, viewModelType, property);
            ApplyUpdateSourceTrigger(bindableProperty, element, binding);

            BindingOperations.SetBinding(element, bindableProperty, binding);
        }

        /// <summary>TwoWay for a property with a public setter, otherwise OneWay.</summary>
        private static void ApplyBindingMode(Binding binding, PropertyInfo property)
        {
            var setMethod = property.GetSetMethod();
            binding.Mode = property.CanWrite && setMethod != null && setMethod.IsPublic ? BindingMode.TwoWay : BindingMode.OneWay;
        }

        private static void ApplyValidation(Binding binding, Type viewModelType, PropertyInfo property)
        {
            if (typeof(INotifyDataErrorInfo).IsAssignableFrom(viewModelType))
            {
                binding.ValidatesOnNotifyDataErrors = true;
                binding.ValidatesOnExceptions = true;
            }

            if (typeof(IDataErrorInfo).IsAssignableFrom(viewModelType))
            {
                binding.ValidatesOnDataErrors = true;
                binding.ValidatesOnExceptions = true;
            }
        }

        /// <summary>A boolean property bound to Visibility goes through the boolean-to-visibility converter.</summary>
        private static void ApplyValueConverter(Binding binding, DependencyProperty bindableProperty, PropertyInfo property)
        {
            if (bindableProperty == UIElement.VisibilityProperty && typeof(bool).IsAssignableFrom(property.PropertyType))
            {
                binding.Converter = BooleanToVisibilityConverter;
            }
        }

        private static void ApplyStringFormat(Binding binding, ElementConvention convention, PropertyInfo property)
        {
            if (typeof(DateTime).IsAssignableFrom(property.PropertyType))
            {
                binding.StringFormat = "{0:MM/dd/yyyy}";
            }
        }

        /// <summary>A TextBox updates its source at each keystroke.</summary>
        private static void ApplyUpdateSourceTrigger(DependencyProperty bindableProperty, DependencyObject element, Binding binding)
        {
            if (element is TextBox && bindableProperty == TextBox.TextProperty)
            {
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }
        }

        /// <summary>Attempts to apply the default item template to the items control.</summary>
        private static void ApplyItemTemplate(ItemsControl itemsControl, PropertyInfo property)
        {
            if (!string.IsNullOrEmpty(itemsControl.DisplayMemberPath)
                || HasBinding(itemsControl, ItemsControl.DisplayMemberPathProperty)
                || itemsControl.ItemTemplate != null
                || itemsControl.ItemTemplateSelector != null)
            {
                return;
            }

            if (property.PropertyType.IsGenericType)
            {
                var itemType = property.PropertyType.GetGenericArguments().First();
                if (itemType.IsValueType || typeof(string).IsAssignableFrom(itemType))
                {
                    return;
                }
            }

            if (itemsControl is TreeView || itemsControl is Menu || itemsControl is MenuItem)
            {
                return;
            }

            itemsControl.ItemTemplate = DefaultItemTemplate;
        }

        /// <summary>Binds the SelectedItem of a selector to "Active…", "Selected…" or "Current…" + the singular of the items' name.</summary>
        private static void ConfigureSelectedItem(FrameworkElement selector, DependencyProperty selectedItemProperty, Type viewModelType, string path)
        {
            if (HasBinding(selector, selectedItemProperty))
            {
                return;
            }

            var index = path.LastIndexOf('.');
            index = index == -1 ? 0 : index + 1;
            var baseName = path.Substring(index);

            foreach (var potentialName in DerivePotentialSelectionNames(baseName))
            {
                if (viewModelType.GetPropertyCaseInsensitive(potentialName) != null)
                {
                    var selectionPath = path.Replace(baseName, potentialName);
                    var binding = new Binding(selectionPath) { Mode = BindingMode.TwoWay };
                    BindingOperations.SetBinding(selector, selectedItemProperty, binding);
                    return;
                }
            }
        }

        private static void ApplyHeaderTemplate(FrameworkElement element, DependencyProperty headerTemplateProperty,
            DependencyProperty headerTemplateSelectorProperty, Type viewModelType)
        {
            if (element.GetValue(headerTemplateProperty) != null || HasBinding(element, headerTemplateProperty))
            {
                return;
            }

            if (headerTemplateSelectorProperty != null && element.GetValue(headerTemplateSelectorProperty) != null)
            {
                return;
            }

            var itemType = viewModelType.GetInterfaces().Concat(new[] { viewModelType })
                .Where(x => x.IsGenericType && typeof(IEnumerable).IsAssignableFrom(x))
                .Select(x => x.GetGenericArguments().FirstOrDefault())
                .FirstOrDefault(x => x != null);

            if (itemType == null || typeof(IHaveDisplayName).IsAssignableFrom(itemType))
            {
                element.SetValue(headerTemplateProperty, DefaultHeaderTemplate);
            }
        }

        /// <summary>
        /// Singularize and DerivePotentialSelectionNames are also replaceable public static
        /// delegates in Caliburn.Micro, but plain methods in this stub.
        /// </summary>
        private static IEnumerable<string> DerivePotentialSelectionNames(string name)
        {
            var singular = Singularize(name);
            return new[] { "Active" + singular, "Selected" + singular, "Current" + singular };
        }

        /// <summary>Changes the provided word from a plural form to a singular form.</summary>
        public static string Singularize(string original)
        {
            return original.EndsWith("ies", StringComparison.Ordinal)
                ? original.TrimEnd('s').TrimEnd('e').TrimEnd('i') + "y"
                : original.TrimEnd('s');
        }

        /// <summary>Gets a property by name, ignoring case and searching all interfaces.</summary>
        public static PropertyInfo GetPropertyCaseInsensitive(this Type type, string propertyName)
        {
            var typeList = new List<Type> { type };

            if (type.IsInterface)
            {
                typeList.AddRange(type.GetInterfaces());
            }

            var flags = BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance;

            // Caliburn.Micro resolves each candidate with Type.GetProperty and these flags, which
            // throws AmbiguousMatchException when more than one property matches, such as names
            // differing only in case. This stub instead takes the first match from GetProperties
            // and skips indexers.
            foreach (var candidate in typeList)
            {
                // The most derived declaration wins over hidden ones.
                var property = candidate.GetProperties(flags)
                    .FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase) && p.GetIndexParameters().Length == 0);
                if (property != null)
                {
                    return property;
                }
            }

            return null;
        }
    }
}
