// Stand-in for Infragistics: a text item of a report instance.
namespace Infragistics.Reports.Instance;

public class Label : ReportItem
{
    public string Text { get; set; } = string.Empty;

    public string FontFamily { get; set; } = "Segoe UI";

    public Measure FontSize { get; set; } = new Measure(12, Unit.Pixel);

    public FontWeight FontWeight { get; set; }

    public FontStyle FontStyle { get; set; }

    public TextDecoration TextDecoration { get; set; }

    public Color Foreground { get; set; } = new Color("Black");

    public TextAlign HorizontalTextAlignment { get; set; }

    public VerticalAlign VerticalTextAlignment { get; set; }
}
