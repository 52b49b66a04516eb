// Stand-in for Infragistics: attached properties of report items.
using Infragistics.Models.Data;
using Infragistics.Reports.Expressions;

namespace Infragistics.Reports.Instance;

public static class ReportItemProperties
{
    private static readonly DataType OwnerType = new DataType("Infragistics.Reports.Instance", "ReportItemProperties", DataTypeKind.DataObjectValue, typeof(ReportItemProperties), typeof(DataObject), null, null, null, null);

    /// <summary>The values that the item's properties were bound to, by property name.</summary>
    public static readonly DataProperty BindingValuesProperty = DataProperty.Create(OwnerType, "BindingValues", typeof(DataCollection<BindingValue>), null, DataPropertyFlags.AutoCreateDescriptor);

    /// <summary>Gets the item's binding values, or null when none were kept.</summary>
    public static DataCollection<BindingValue> GetBindingValues(DataObject item)
    {
        return (DataCollection<BindingValue>)BindingValuesProperty.GetValue(item);
    }
}
