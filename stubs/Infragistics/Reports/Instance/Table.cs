// Stand-in for Infragistics: a table of a report instance: records of fields.
using System.Collections.Generic;

namespace Infragistics.Reports.Instance;

public class Table : ReportItem
{
    public List<TableRecord> Records { get; } = new List<TableRecord>();

    public TableDefinition RelatedTable { get; set; } = new TableDefinition();

    /// <summary>The table's columns.</summary>
    public IList<TableColumn> Columns { get; } = new List<TableColumn>();

    /// <summary>The widths of the table's columns, in pixels.</summary>
    public IList<double> ColumnWidths { get; } = new List<double>();

    public int ColumnsCount { get; set; }

    public Color GridLinesColor { get; set; } = new Color("Transparent");

    public Measure GridLinesThickness { get; set; }

    /// <summary>Whether this table is the continuation of a table split across pages.</summary>
    public bool SplittedItem { get; set; }

    /// <summary>Whether this table continues one begun earlier (its header was already written).</summary>
    public bool Continuation { get; set; }
}
