// Stand-in for Infragistics: the data context of one axis label (the tick value and its axis).
namespace Infragistics.Controls.Charts;

public class AxisItemDataContext
{
    public object Item { get; set; }

    public Axis Axis { get; set; }
}
