// Stand-in for Infragistics: a shape floating over a worksheet.
namespace Infragistics.Documents.Excel;

public abstract class WorksheetShape
{
    public ShapeFill Fill { get; set; }

    public ShapeOutline Outline { get; set; }

    public ShapePositioningMode PositioningMode { get; set; }

    /// <summary>The worksheet the bounds were given for.</summary>
    public Worksheet Worksheet { get; private set; }

    /// <summary>The bounds, in twips from the top left of the sheet.</summary>
    public System.Drawing.Rectangle BoundsInTwips { get; private set; }

    public void SetBoundsInTwips(Worksheet worksheet, System.Drawing.Rectangle bounds)
    {
        Worksheet = worksheet;
        BoundsInTwips = bounds;
    }
}
