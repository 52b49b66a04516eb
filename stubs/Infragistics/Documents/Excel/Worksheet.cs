// Stand-in for Infragistics: a worksheet: rows of cells, columns, merged regions and shapes.
namespace Infragistics.Documents.Excel;

public class Worksheet
{
    /// <summary>The default row height, in twips (15 pt).</summary>
    internal const int DefaultRowHeightInTwips = 300;

    /// <summary>The default column width, in 1/256 of a character width (8.43 characters, 64 pixels).</summary>
    internal const int DefaultColumnWidth = 2340;

    internal Worksheet(Workbook workbook, string name)
    {
        Workbook = workbook;
        Name = name;
        Rows = new WorksheetRowCollection(this);
        Columns = new WorksheetColumnCollection(this);
        MergedCellsRegions = new WorksheetMergedCellsRegionCollection(this);
        Shapes = new WorksheetShapeCollection();
    }

    public Workbook Workbook { get; }

    public string Name { get; }

    public WorksheetRowCollection Rows { get; }

    public WorksheetColumnCollection Columns { get; }

    public WorksheetMergedCellsRegionCollection MergedCellsRegions { get; }

    public WorksheetShapeCollection Shapes { get; }

    /// <summary>The top of the row, in twips from the top of the sheet.</summary>
    internal int GetRowTopInTwips(int rowIndex)
    {
        var top = 0;
        for (var i = 0; i < rowIndex; i++)
        {
            top += Rows.GetHeightInTwips(i);
        }

        return top;
    }

    /// <summary>The left of the column, in twips from the left of the sheet.</summary>
    internal int GetColumnLeftInTwips(int columnIndex)
    {
        var left = 0;
        for (var i = 0; i < columnIndex; i++)
        {
            left += Columns.GetWidthInTwips(i);
        }

        return left;
    }

    internal System.Drawing.Rectangle GetBoundsInTwips(int firstRow, int firstColumn, int lastRow, int lastColumn)
    {
        var left = GetColumnLeftInTwips(firstColumn);
        var top = GetRowTopInTwips(firstRow);
        var right = GetColumnLeftInTwips(lastColumn + 1);
        var bottom = GetRowTopInTwips(lastRow + 1);
        return new System.Drawing.Rectangle(left, top, right - left, bottom - top);
    }
}
