// Stand-in for Infragistics: a chart item of a report instance.
namespace Infragistics.Reports.Instance;

public class Chart : ReportItem
{
}
