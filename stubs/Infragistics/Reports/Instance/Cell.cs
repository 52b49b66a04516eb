// Stand-in for Infragistics: the attached cell column and column span of an item in a table.
using Infragistics.Models.Data;

namespace Infragistics.Reports.Instance;

public static class Cell
{
    private static readonly DataType OwnerType = new DataType("Infragistics.Reports.Instance", "Cell", DataTypeKind.DataObjectValue, typeof(Cell), typeof(DataObject), null, null, null, null);

    public static readonly DataProperty ColumnProperty = DataProperty.Create(OwnerType, "Column", typeof(int), 0, DataPropertyFlags.None);

    public static readonly DataProperty ColumnSpanProperty = DataProperty.Create(OwnerType, "ColumnSpan", typeof(int), 1, DataPropertyFlags.None);

    public static int GetColumn(DataObject item) => (int)ColumnProperty.GetValue(item);

    public static int GetColumnSpan(DataObject item) => (int)ColumnSpanProperty.GetValue(item);
}
