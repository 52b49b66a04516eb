// Stand-in for Infragistics: the attached cell position (row, column, spans) of an item in a table.
using Infragistics.Models.Data;

namespace Infragistics.Reports.Instance;

public static class Cell
{
    private static readonly DataType OwnerType = new DataType("Infragistics.Reports.Instance", "Cell", DataTypeKind.DataObjectValue, typeof(Cell), typeof(DataObject), null, null, null, null);

    public static readonly DataProperty RowProperty = DataProperty.Create(OwnerType, "Row", typeof(int), 0, DataPropertyFlags.None);

    public static readonly DataProperty ColumnProperty = DataProperty.Create(OwnerType, "Column", typeof(int), 0, DataPropertyFlags.None);

    public static readonly DataProperty RowSpanProperty = DataProperty.Create(OwnerType, "RowSpan", typeof(int), 1, DataPropertyFlags.None);

    public static readonly DataProperty ColumnSpanProperty = DataProperty.Create(OwnerType, "ColumnSpan", typeof(int), 1, DataPropertyFlags.None);

    public static int GetRow(DataObject item) => (int)RowProperty.GetValue(item);

    public static void SetRow(DataObject item, int value) => RowProperty.SetValue(item, value);

    public static int GetColumn(DataObject item) => (int)ColumnProperty.GetValue(item);

    public static void SetColumn(DataObject item, int value) => ColumnProperty.SetValue(item, value);

    public static int GetRowSpan(DataObject item) => (int)RowSpanProperty.GetValue(item);

    public static void SetRowSpan(DataObject item, int value) => RowSpanProperty.SetValue(item, value);

    public static int GetColumnSpan(DataObject item) => (int)ColumnSpanProperty.GetValue(item);

    public static void SetColumnSpan(DataObject item, int value) => ColumnSpanProperty.SetValue(item, value);
}
