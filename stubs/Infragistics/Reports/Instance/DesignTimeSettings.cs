// Stand-in for Infragistics: design surface settings of a report.
namespace Infragistics.Reports.Instance;

public class DesignTimeSettings
{
    public Measure DesignSurfaceWidth { get; set; } = new Measure(8.5, Unit.Inch);
}
