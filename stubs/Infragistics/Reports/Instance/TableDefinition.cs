// Stand-in for Infragistics: the design-time settings of a report table that instance tables refer to.
using System.Collections.Generic;

namespace Infragistics.Reports.Instance;

public class TableDefinition
{
    public Thickness BorderThickness { get; set; } = new Thickness();

    public IList<TableColumn> Columns { get; } = new List<TableColumn>();

    /// <summary>The items placed in the table's cells; <see cref="Cell"/> tells their column and span.</summary>
    public IList<ReportItem> Cells { get; } = new List<ReportItem>();
}
