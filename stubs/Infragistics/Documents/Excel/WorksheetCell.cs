// Stand-in for Infragistics: a cell of a worksheet.
namespace Infragistics.Documents.Excel;

public class WorksheetCell
{
    private WorksheetCellFormat _cellFormat;

    internal WorksheetCell(Worksheet worksheet, int rowIndex, int columnIndex)
    {
        Worksheet = worksheet;
        RowIndex = rowIndex;
        ColumnIndex = columnIndex;
    }

    public Worksheet Worksheet { get; }

    public int RowIndex { get; }

    public int ColumnIndex { get; }

    public object Value { get; set; }

    public IWorksheetCellFormat CellFormat => _cellFormat ?? (_cellFormat = new WorksheetCellFormat());

    internal bool HasCellFormat => _cellFormat != null;

    /// <summary>The merged region that holds this cell, or null.</summary>
    public WorksheetMergedCellsRegion AssociatedMergedCellsRegion => Worksheet.MergedCellsRegions.Find(RowIndex, ColumnIndex);

    /// <summary>The cell's bounds, in twips from the top left of the sheet.</summary>
    public System.Drawing.Rectangle GetBoundsInTwips() => Worksheet.GetBoundsInTwips(RowIndex, ColumnIndex, RowIndex, ColumnIndex);
}
