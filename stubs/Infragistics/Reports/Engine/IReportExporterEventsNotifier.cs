// Stand-in for Infragistics: tells listeners how an export goes.
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Engine;

public interface IReportExporterEventsNotifier
{
    void ItemRendered(ReportItem item);
}
