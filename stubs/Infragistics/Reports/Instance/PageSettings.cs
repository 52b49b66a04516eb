// Stand-in for Infragistics: page size, orientation and margins of a report.
namespace Infragistics.Reports.Instance;

public class PageSettings
{
    public bool Landscape { get; set; }

    public PaperSize PaperSize { get; set; } = new PaperSize(new Measure(8.5, Unit.Inch), new Measure(11, Unit.Inch));

    public Thickness Margin { get; set; }
}
