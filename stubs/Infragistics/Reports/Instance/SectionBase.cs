// Stand-in for Infragistics: a section of a report instance: a band of items across the page.
using System.Collections.Generic;

namespace Infragistics.Reports.Instance;

public class SectionBase : ReportItem
{
    public IList<ReportItem> Items { get; } = new List<ReportItem>();
}
