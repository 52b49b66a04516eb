// Stand-in for Infragistics: a horizontal rule of a report instance.
namespace Infragistics.Reports.Instance;

public class HorizontalLine : ReportItem
{
    public Color LineColor { get; set; } = new Color("Black");

    public LineStyle LineStyle { get; set; }

    public Measure LineThickness { get; set; } = new Measure(1, Unit.Point);
}
