// Stand-in for Infragistics: the worksheets of a workbook.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Documents.Excel;

public class WorksheetCollection : IEnumerable<Worksheet>
{
    private readonly Workbook _workbook;
    private readonly List<Worksheet> _worksheets = new List<Worksheet>();

    internal WorksheetCollection(Workbook workbook)
    {
        _workbook = workbook;
    }

    public Worksheet Add(string name)
    {
        // Duplicate names pass here; Infragistics rejects a name already used in the workbook.
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentException("A worksheet needs a name.", nameof(name));
        }

        var worksheet = new Worksheet(_workbook, name);
        _worksheets.Add(worksheet);
        return worksheet;
    }

    public IEnumerator<Worksheet> GetEnumerator() => _worksheets.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
