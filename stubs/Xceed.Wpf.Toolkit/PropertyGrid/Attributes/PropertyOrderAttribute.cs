// Stand-in for Xceed.Wpf.Toolkit: the position of a property within its category in the property grid.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        /// <summary>Rows with a lower order come first.</summary>
        public int Order { get; }
    }
}
