// Stand-in for Xceed.Wpf.Toolkit: marks a property whose value the property grid shows as an expandable set of sub-properties.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ExpandableObjectAttribute : Attribute
    {
    }
}
