// Stand-in for Infragistics: the property grid's attribute that orders a property within its category.
using System;

namespace Infragistics.Controls.Editors;

[AttributeUsage(AttributeTargets.Property)]
public class PropertySortOrderAttribute : Attribute
{
    public PropertySortOrderAttribute(int sortOrder)
    {
        SortOrder = sortOrder;
    }

    public int SortOrder { get; }
}
