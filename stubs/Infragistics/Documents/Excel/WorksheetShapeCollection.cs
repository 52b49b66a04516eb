// Stand-in for Infragistics: the shapes of a worksheet.
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Documents.Excel;

public class WorksheetShapeCollection : IEnumerable<WorksheetShape>
{
    private readonly List<WorksheetShape> _shapes = new List<WorksheetShape>();

    public void Add(WorksheetShape shape)
    {
        // Null is added here; Infragistics throws ArgumentNullException.
        _shapes.Add(shape);
    }

    public IEnumerator<WorksheetShape> GetEnumerator() => _shapes.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
