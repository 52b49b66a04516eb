// Stand-in for Xceed.Wpf.Toolkit: names the IItemsSource type that lists the values a property grid row may take.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ItemsSourceAttribute : Attribute
    {
        public ItemsSourceAttribute(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            if (!typeof(IItemsSource).IsAssignableFrom(type))
                throw new ArgumentException($"{type.FullName} does not implement {nameof(IItemsSource)}.", nameof(type));

            Type = type;
        }

        /// <summary>A type implementing <see cref="IItemsSource"/> with a parameterless constructor.</summary>
        public Type Type { get; }
    }
}
