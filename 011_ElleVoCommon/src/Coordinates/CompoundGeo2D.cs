using System;
using System.Xml.Linq;

namespace ElleVo.Common.Coordinates;

/// <summary>
/// A compound coordinate: a horizontal geographic position with a height in a vertical reference system.
/// </summary>
public class CompoundGeo2D : IEquatable<CompoundGeo2D>
{
    public CompoundGeo2D(Geographic2D geographic2D, Vertical1D vertical1D)
    {
        Geographic2D = geographic2D;
        Vertical1D = vertical1D;
    }

    /// <summary>
    /// Copies both parts, so the copy shares no coordinate object with the source.
    /// </summary>
    public CompoundGeo2D(CompoundGeo2D other)
    {
        Geographic2D = new Geographic2D(other.Geographic2D);
        Vertical1D = new Vertical1D(other.Vertical1D);
    }

    /// <summary>
    /// Reads what ToXElement wrote; a missing or unreadable part is invalid.
    /// </summary>
    public static CompoundGeo2D Create(XElement element)
    {
        if (element == null)
        {
            return null;
        }

        return new CompoundGeo2D(
            (Geographic2D)element.Element("Geographic2D") ?? Geographic2D.Invalid,
            (Vertical1D)element.Element("Vertical1D") ?? Vertical1D.Invalid);
    }

    public Geographic2D Geographic2D { get; }

    public Vertical1D Vertical1D { get; }

    public XElement ToXElement(XName name)
    {
        return new XElement(name,
                            Geographic2D.ToXElement("Geographic2D"),
                            Vertical1D.ToXElement("Vertical1D"));
    }

    public bool Equals(CompoundGeo2D other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Equals(Geographic2D, other.Geographic2D) && Equals(Vertical1D, other.Vertical1D);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as CompoundGeo2D);
    }

    public override int GetHashCode()
    {
        return (Geographic2D?.GetHashCode() ?? 0) * 397 ^ (Vertical1D?.GetHashCode() ?? 0);
    }
}
