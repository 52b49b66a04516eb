// Stand-in for Infragistics: binds a collection to a data source named in a report definition.
namespace Infragistics.Controls.Reports;

public class DataSource
{
    /// <summary>The name of the data source in the report definition.</summary>
    public string TargetDataSource { get; set; }

    public object ItemsSource { get; set; }
}
