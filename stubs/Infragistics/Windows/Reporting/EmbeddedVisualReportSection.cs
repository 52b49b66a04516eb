// Stand-in for Infragistics: a report section that shows one visual.
using System.Windows.Media;

namespace Infragistics.Windows.Reporting;

public class EmbeddedVisualReportSection : ReportSection
{
    public EmbeddedVisualReportSection(Visual visual)
    {
        SourceVisual = visual;
    }

    public Visual SourceVisual { get; }

    internal override Visual Visual => SourceVisual;
}
