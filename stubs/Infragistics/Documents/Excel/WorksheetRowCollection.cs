// Stand-in for Infragistics: the rows of a worksheet, created when first used.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Documents.Excel;

public class WorksheetRowCollection
{
    private readonly Worksheet _worksheet;
    private readonly SortedDictionary<int, WorksheetRow> _rows = new SortedDictionary<int, WorksheetRow>();

    internal WorksheetRowCollection(Worksheet worksheet)
    {
        _worksheet = worksheet;
    }

    public WorksheetRow this[int index]
    {
        get
        {
            // Only negative indexes throw here; Infragistics also throws for an index past the
            // workbook format's last row.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            WorksheetRow row;
            if (!_rows.TryGetValue(index, out row))
            {
                row = new WorksheetRow(_worksheet, index);
                _rows.Add(index, row);
            }

            return row;
        }
    }

    internal IEnumerable<WorksheetRow> Allocated => _rows.Values.ToList();

    internal int GetHeightInTwips(int index)
    {
        WorksheetRow row;
        return _rows.TryGetValue(index, out row) && row.Height >= 0 ? row.Height : Worksheet.DefaultRowHeightInTwips;
    }
}

public class WorksheetRow
{
    internal WorksheetRow(Worksheet worksheet, int index)
    {
        Worksheet = worksheet;
        Index = index;
        Cells = new WorksheetCellCollection(this);
    }

    public Worksheet Worksheet { get; }

    public int Index { get; }

    /// <summary>The row height, in twips; -1 for the default height.</summary>
    public int Height { get; set; } = -1;

    public WorksheetCellCollection Cells { get; }
}

public class WorksheetCellCollection
{
    private readonly WorksheetRow _row;
    private readonly SortedDictionary<int, WorksheetCell> _cells = new SortedDictionary<int, WorksheetCell>();

    internal WorksheetCellCollection(WorksheetRow row)
    {
        _row = row;
    }

    public WorksheetCell this[int index]
    {
        get
        {
            // As with rows, Infragistics also throws for a cell index past the last column; this
            // stub does not.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            WorksheetCell cell;
            if (!_cells.TryGetValue(index, out cell))
            {
                cell = new WorksheetCell(_row.Worksheet, _row.Index, index);
                _cells.Add(index, cell);
            }

            return cell;
        }
    }

    internal IEnumerable<WorksheetCell> Allocated => _cells.Values.ToList();
}
