// Stand-in for Infragistics: a paper size of a report.
using Infragistics.Reports;

namespace Infragistics.Controls.Reports;

public class PaperSize
{
    public PaperSize(Measure width, Measure height)
    {
        Width = width;
        Height = height;
    }

    public Measure Width { get; }

    public Measure Height { get; }
}
