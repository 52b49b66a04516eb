// Stand-in for Infragistics: a paper size of a report.
namespace Infragistics.Reports.Instance;

public class PaperSize
{
    public PaperSize(Measure width, Measure height)
    {
        Width = width;
        Height = height;
    }

    public Measure Width { get; set; }

    public Measure Height { get; set; }
}
