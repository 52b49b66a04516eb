// Stand-in for Caliburn.Micro 3.x: ElementConvention, what a named element binds to by convention (property, parameter, event).
using System;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>Represents the conventions for a particular element type.</summary>
    internal class ElementConvention
    {
        /// <summary>The type of element to which the conventions apply.</summary>
        public Type ElementType;

        /// <summary>Gets the default property to be used in binding conventions.</summary>
        public Func<DependencyObject, DependencyProperty> GetBindableProperty;

        /// <summary>The default event whose firing invokes a method of the same name (e.g. Click).</summary>
        public string EventName;

        /// <summary>The default property that an action parameter named after this element reads.</summary>
        public string ParameterProperty;

        /// <summary>Applies custom conventions for elements of this type: (viewModelType, path, property, element, convention) → applied.</summary>
        public Func<Type, string, PropertyInfo, FrameworkElement, ElementConvention, bool> ApplyBinding =
            (viewModelType, path, property, element, convention) =>
                ConventionManager.SetBindingWithoutBindingOverwrite(viewModelType, path, property, element, convention, convention.GetBindableProperty(element));
    }
}
