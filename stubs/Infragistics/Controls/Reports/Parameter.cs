// Stand-in for Infragistics: a named parameter value passed to a report.
namespace Infragistics.Controls.Reports;

public class Parameter
{
    public string ParameterName { get; set; }

    public object ParameterValue { get; set; }
}
