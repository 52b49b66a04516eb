// Stand-in for Infragistics WPF (DataPresenter): a record of a data presenter and the element that shows it.
using System.Windows.Controls;

namespace Infragistics.Windows.DataPresenter;

/// <summary>
/// A row of a data presenter: its place among all records and among the visible ones.
/// </summary>
public class Record
{
    public int Index { get; }

    public int VisibleIndex { get; }

    /// <summary>True for rows that show no data item (such as the add-new row).</summary>
    public bool IsSpecialRecord { get; }
}

/// <summary>
/// A record that shows one item of the data source.
/// </summary>
public class DataRecord : Record
{
    public object DataItem { get; }
}

/// <summary>
/// The element that shows a data record.
/// </summary>
public class DataRecordPresenter : ContentControl
{
    public DataRecord DataRecord { get; }

    public Record Record => DataRecord;

    public bool IsSelected { get; set; }
}
