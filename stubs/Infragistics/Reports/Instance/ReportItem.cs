// Stand-in for Infragistics: an item of a laid-out report instance, with its position and size.
using System;
using Infragistics.Models.Data;

namespace Infragistics.Reports.Instance;

/// <summary>
/// An item of a report instance (the report after its data is bound and it is laid out). Positions and sizes are
/// kept in points; <see cref="Left"/> and <see cref="Top"/> give the position in pixels.
/// </summary>
public class ReportItem : DataObject, IRenderableElement
{
    public ReportItem Parent { get; set; }

    /// <summary>The design-time item this instance item was created from, if any.</summary>
    public ReportItem RelatedReportItem { get; set; }

    public double PositionXInPt { get; set; }

    public double PositionYInPt { get; set; }

    public double WidthInPt { get; set; }

    public double HeightInPt { get; set; }

    /// <summary>The horizontal position, in pixels.</summary>
    public Measure Left
    {
        get { return new Measure(Measure.ConvertTo(PositionXInPt, Unit.Point, Unit.Pixel), Unit.Pixel); }
        set { PositionXInPt = value.InPoints; }
    }

    /// <summary>The vertical position, in pixels.</summary>
    public Measure Top
    {
        get { return new Measure(Measure.ConvertTo(PositionYInPt, Unit.Point, Unit.Pixel), Unit.Pixel); }
        set { PositionYInPt = value.InPoints; }
    }

    /// <summary>The width, in pixels.</summary>
    public Measure Width
    {
        get { return new Measure(Measure.ConvertTo(WidthInPt, Unit.Point, Unit.Pixel), Unit.Pixel); }
        set { WidthInPt = value.InPoints; }
    }

    public double WidthInPx => Measure.ConvertTo(WidthInPt, Unit.Point, Unit.Pixel);

    public double HeightInPx => Measure.ConvertTo(HeightInPt, Unit.Point, Unit.Pixel);

    public int ZIndex { get; set; }

    public Color Background { get; set; } = new Color();

    public Thickness BorderThickness { get; set; } = new Thickness();

    public Color BorderColor { get; set; } = new Color();

    public Thickness Padding { get; set; } = new Thickness();
}
