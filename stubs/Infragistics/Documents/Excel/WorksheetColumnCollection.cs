// Stand-in for Infragistics: the columns of a worksheet, created when first used.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Documents.Excel;

public class WorksheetColumnCollection
{
    private readonly Worksheet _worksheet;
    private readonly SortedDictionary<int, WorksheetColumn> _columns = new SortedDictionary<int, WorksheetColumn>();

    internal WorksheetColumnCollection(Worksheet worksheet)
    {
        _worksheet = worksheet;
    }

    public WorksheetColumn this[int index]
    {
        get
        {
            // Only negative indexes throw here; Infragistics also throws for an index past the
            // workbook format's last column.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            WorksheetColumn column;
            if (!_columns.TryGetValue(index, out column))
            {
                column = new WorksheetColumn(_worksheet, index);
                _columns.Add(index, column);
            }

            return column;
        }
    }

    internal IEnumerable<WorksheetColumn> Allocated => _columns.Values.ToList();

    internal int GetWidthInTwips(int index)
    {
        WorksheetColumn column;
        var width = _columns.TryGetValue(index, out column) && column.Width >= 0 ? column.Width : Worksheet.DefaultColumnWidth;
        var pixels = _worksheet.Workbook.CharacterWidth256thsToPixels(width);
        return (int)Math.Round(pixels * 15.0);
    }
}

public class WorksheetColumn
{
    internal WorksheetColumn(Worksheet worksheet, int index)
    {
        Worksheet = worksheet;
        Index = index;
    }

    public Worksheet Worksheet { get; }

    public int Index { get; }

    /// <summary>The column width, in 1/256 of the default font's character width; -1 for the default width.</summary>
    public int Width { get; set; } = -1;
}
