// Stand-in for Infragistics: units of the reporting engine's measures.
namespace Infragistics.Reports;

/// <summary>Units a <see cref="Measure"/> can be given in. Pixels are device independent (1/96 inch).</summary>
public enum Unit
{
    Pixel,
    Point,
    Inch,
    Centimeter,
    Millimeter,
    Twip,
    Pixels = Pixel,
    Twips = Twip,
}
