// Stand-in for Infragistics: the merged cell regions of a worksheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Documents.Excel;

public class WorksheetMergedCellsRegionCollection : IEnumerable<WorksheetMergedCellsRegion>
{
    private readonly Worksheet _worksheet;
    private readonly List<WorksheetMergedCellsRegion> _regions = new List<WorksheetMergedCellsRegion>();

    internal WorksheetMergedCellsRegionCollection(Worksheet worksheet)
    {
        _worksheet = worksheet;
    }

    /// <summary>Merges the block of cells; throws when it overlaps a region merged before.</summary>
    public WorksheetMergedCellsRegion Add(int firstRow, int firstColumn, int lastRow, int lastColumn)
    {
        // Only negative or reversed bounds throw here; Infragistics also rejects rows and columns
        // past the worksheet's limits.
        if (firstRow > lastRow || firstColumn > lastColumn || firstRow < 0 || firstColumn < 0)
        {
            throw new ArgumentException("The first row and column must not come after the last.");
        }

        if (IsOverlappingWithMergedRegion(firstRow, firstColumn, lastRow, lastColumn))
        {
            throw new InvalidOperationException("The region overlaps a merged region.");
        }

        var region = new WorksheetMergedCellsRegion(_worksheet, firstRow, firstColumn, lastRow, lastColumn);
        _regions.Add(region);
        return region;
    }

    public void Remove(WorksheetMergedCellsRegion region)
    {
        _regions.Remove(region);
    }

    public bool IsOverlappingWithMergedRegion(int firstRow, int firstColumn, int lastRow, int lastColumn)
    {
        return _regions.Any(r => r.Overlaps(firstRow, firstColumn, lastRow, lastColumn));
    }

    internal WorksheetMergedCellsRegion Find(int row, int column) => _regions.FirstOrDefault(r => r.Contains(row, column));

    public IEnumerator<WorksheetMergedCellsRegion> GetEnumerator() => _regions.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
