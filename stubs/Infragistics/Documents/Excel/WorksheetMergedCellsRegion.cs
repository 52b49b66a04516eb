// Stand-in for Infragistics: a block of merged cells of a worksheet.
namespace Infragistics.Documents.Excel;

public class WorksheetMergedCellsRegion
{
    internal WorksheetMergedCellsRegion(Worksheet worksheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
    {
        Worksheet = worksheet;
        FirstRow = firstRow;
        FirstColumn = firstColumn;
        LastRow = lastRow;
        LastColumn = lastColumn;
    }

    private WorksheetCellFormat _cellFormat;

    public Worksheet Worksheet { get; }

    /// <summary>The format of the whole region.</summary>
    public IWorksheetCellFormat CellFormat => _cellFormat ?? (_cellFormat = new WorksheetCellFormat());

    internal bool HasCellFormat => _cellFormat != null;

    public int FirstRow { get; }

    public int FirstColumn { get; }

    public int LastRow { get; }

    public int LastColumn { get; }

    /// <summary>The value of the region, kept in its top left cell.</summary>
    public object Value
    {
        get { return Worksheet.Rows[FirstRow].Cells[FirstColumn].Value; }
        set { Worksheet.Rows[FirstRow].Cells[FirstColumn].Value = value; }
    }

    public bool Contains(int row, int column) => row >= FirstRow && row <= LastRow && column >= FirstColumn && column <= LastColumn;

    internal bool Overlaps(int firstRow, int firstColumn, int lastRow, int lastColumn)
    {
        return firstRow <= LastRow && lastRow >= FirstRow && firstColumn <= LastColumn && lastColumn >= FirstColumn;
    }

    /// <summary>The region's bounds, in twips from the top left of the sheet.</summary>
    public System.Drawing.Rectangle GetBoundsInTwips() => Worksheet.GetBoundsInTwips(FirstRow, FirstColumn, LastRow, LastColumn);
}
