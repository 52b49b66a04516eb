// Stand-in for Infragistics: a length with its unit, as the reporting engine uses for sizes and positions.
using System;
using System.Globalization;

namespace Infragistics.Reports;

/// <summary>A length in a given <see cref="Unit"/>.</summary>
public struct Measure : IEquatable<Measure>
{
    public Measure(double value, Unit unit)
    {
        Value = value;
        Unit = unit;
    }

    public double Value { get; }

    public Unit Unit { get; }

    public double InPoints => ConvertTo(Value, Unit, Unit.Point);

    public double InPixels => ConvertTo(Value, Unit, Unit.Pixel);

    public double InTwips => ConvertTo(Value, Unit, Unit.Twip);

    /// <summary>Converts a value from one unit to another (1 inch = 72 pt = 96 px = 1440 twips = 2.54 cm).</summary>
    public static double ConvertTo(double value, Unit from, Unit to)
    {
        if (from == to)
        {
            return value;
        }

        return value * UnitsPerInch(to) / UnitsPerInch(from);
    }

    private static double UnitsPerInch(Unit unit)
    {
        switch (unit)
        {
            case Unit.Pixel: return 96.0;
            case Unit.Point: return 72.0;
            case Unit.Inch: return 1.0;
            case Unit.Centimeter: return 2.54;
            case Unit.Millimeter: return 25.4;
            case Unit.Twip: return 1440.0;
            default: throw new ArgumentOutOfRangeException(nameof(unit));
        }
    }

    public bool Equals(Measure other) => Math.Abs(InPoints - other.InPoints) < 1e-9;

    public override bool Equals(object obj) => obj is Measure other && Equals(other);

    public override int GetHashCode() => InPoints.GetHashCode();

    /// <summary>Compares the value, in the measure's own unit, with a number.</summary>
    public static bool operator <(Measure left, double right) => left.Value < right;

    public static bool operator >(Measure left, double right) => left.Value > right;

    public override string ToString() => Value.ToString(CultureInfo.InvariantCulture) + " " + Unit;
}
