// Stand-in for Infragistics: four side lengths (borders, paddings, margins) of a report item.
namespace Infragistics.Reports;

/// <summary>The widths of the four sides of a report item's border, padding or margin.</summary>
public class Thickness
{
    public Thickness()
    {
    }

    public Thickness(Measure left, Measure top, Measure right, Measure bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }

    public Measure Left { get; set; }

    public Measure Top { get; set; }

    public Measure Right { get; set; }

    public Measure Bottom { get; set; }
}
