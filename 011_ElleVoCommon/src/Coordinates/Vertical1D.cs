/*
 * Holds a single vertical height together with an integer CRS code. It reads and writes both as
 * Height and CrsCode child elements. It reports only a Z value to the Coordinate base. A static
 * working CRS code can be stamped onto new heights with FromWorking.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Common.Coordinates;

using ElleVo.Common.Extensions;

public class Vertical1D : Coordinate, IEquatable<Vertical1D>
{
    /// <summary>
    /// Mutable static value that FromWorking copies into each instance when it is created; changing
    /// it later does not update existing instances.
    /// </summary>
    public static int WorkingCrsCode = 0;

    public static readonly Vertical1D Invalid = new Vertical1D(Length.Invalid, 0);

    public static Vertical1D FromWorking(Length elevation)
    {
        return new Vertical1D(elevation) { CrsCode = WorkingCrsCode };
    }
    
    public Vertical1D() { }

    public Vertical1D(Vertical1D other)
    {
        Height = other.Height;
        CrsCode = other.CrsCode;
    }

    public Vertical1D(Length item)
    {
        Height = item;
    }

    public Vertical1D(Length item, int crsCode)
    {
        Height = item;
        CrsCode = crsCode;
    }

    public Vertical1D(XElement element)
    {
        // A missing Height child gives Length.Invalid and a missing CrsCode child gives 0, through
        // the explicit conversions from XElement.
        Height = (Length?)element.Element("Height") ?? Length.Invalid;
        CrsCode = (int?)element.Element("CrsCode") ?? default;
    }

    /// <summary>
    /// Returns null for a null element or when reading it throws, rather than letting the exception
    /// escape.
    /// </summary>
    public static explicit operator Vertical1D(XElement element)
    {
        if (element is null) return null;
        try { return new Vertical1D(element); }
        catch { return null; }
    }

    /// <summary>
    /// Each missing child takes its value from defaultValue, and any exception while reading falls
    /// back to both values from defaultValue.
    /// </summary>
    public Vertical1D(XElement element, Vertical1D defaultValue)
    {
        try
        {
            Height = (Length?)element.Element("Height") ?? defaultValue.Height;
            CrsCode = (int?)element.Element("CrsCode") ?? defaultValue.CrsCode;
        }
        catch
        {
            Height = defaultValue.Height;
            CrsCode = defaultValue.CrsCode;
        }
    }

    public Length Height { get; private set; }

    public override XElement ToXElement(XName name)
    {
        return new XElement(name,
                            Height.ToXElement("Height"),
                            new XElement("CrsCode", CrsCode));
    }

    /// <summary>
    /// X and Y have no meaning for a purely vertical coordinate, so both report 0.
    /// </summary>
    public override double GetXValue()
    {
        return 0;
    }

    public override double GetYValue()
    {
        return 0;
    }

    public override double GetZValue()
    {
        return Height.Value;
    }

    public bool Equals(Vertical1D other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        // Heights are compared through Length.Equals with the argument 4, and the CRS codes must
        // match exactly.
        return Height.Equals(other.Height, 4) && CrsCode == other.CrsCode;
    }

    public override bool Equals(object obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((Vertical1D)obj);
    }

    public override int GetHashCode()
    {
        // Multiplication binds tighter than XOR, so the height hash is scaled by 397 before the
        // CRS code is mixed in.
        return Height.GetHashCode() * 397 ^ CrsCode.GetHashCode();
    }
}
