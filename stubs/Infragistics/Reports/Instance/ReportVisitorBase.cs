// Stand-in for Infragistics: a visitor of a whole report instance.
namespace Infragistics.Reports.Instance;

public abstract class ReportVisitorBase : ReportItemVisitorBase
{
    protected ReportVisitorBase(Report report)
    {
        Report = report;
    }

    public Report Report { get; }
}
