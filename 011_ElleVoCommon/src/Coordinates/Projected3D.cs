/*
 * Represents a projected 3D position as three Length values: easting, northing and height. It can
 * be built from raw numbers, WPF points, a Projected2D plus elevation, an XElement or a
 * comma-separated text line. Each source with no explicit unit falls back to the default
 * horizontal unit for easting and northing and the elevation unit for height. It converts back to
 * WPF Point3D and Point in those same units, to labelled display text and to XML. Depth is height
 * with its sign flipped. Equality compares all three components through Length.Equals with the
 * argument 3.
 */
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Common.Coordinates;

using ElleVo.Common.Extensions;
using System;
using System.Windows;

public class Projected3D : Coordinate, IEquatable<Projected3D>
{
    /// <summary>
    /// Marks unset or unparsed positions; IsValid and Is2DValid test each component against
    /// Length.Invalid.
    /// </summary>
    public static readonly Projected3D Invalid = new Projected3D(Length.Invalid, Length.Invalid, Length.Invalid);

    /// <summary>
    /// Starts at the origin, with zero easting and northing in projected 2D units and zero height
    /// in the elevation unit.
    /// </summary>
    public Projected3D()
    {
        Easting = Length.FromProjected2D(0.0);
        Northing = Length.FromProjected2D(0.0);
        Height = new Length(0.0, Length.ElevationUnitOfMeasureCode);
    }

    public Projected3D(Projected3D value)
    {
        Easting = new Length(value.Easting);
        Northing = new Length(value.Northing);
        Height = new Length(value.Height);
    }

    public Projected3D(Projected2D projected2D, Length elevation)
    {
        Easting = new Length(projected2D.Easting);
        Northing = new Length(projected2D.Northing);
        Height = new Length(elevation);
    }

    public Projected3D(Length easting, Length northing, Length elevation)
    {
        Easting = new Length(easting);
        Northing = new Length(northing);
        Height = new Length(elevation);
    }

    /// <summary>
    /// Null unit arguments fall back to the default horizontal unit for x and y and the elevation
    /// unit for z.
    /// </summary>
    public Projected3D(double x, double y, double z,
                       LengthUnit? unitOfMeasureXY = default,
                       LengthUnit? unitOfMeasureZ = default)
    {
        var unitXY = unitOfMeasureXY ?? Projected2D.DefaultHorizontalUnitOfMeasureCode;
        var unitZ = unitOfMeasureZ ?? Length.ElevationUnitOfMeasureCode;
        Easting = Length.FromUnit(x, unitXY);
        Northing = Length.FromUnit(y, unitXY);
        Height = Length.FromUnit(z, unitZ);
    }

    public Projected3D(Point3D value,
                       LengthUnit? unitOfMeasureXY = default,
                       LengthUnit? unitOfMeasureZ = default)
    {
        var unitXY = unitOfMeasureXY ?? Projected2D.DefaultHorizontalUnitOfMeasureCode;
        var unitZ = unitOfMeasureZ ?? Length.ElevationUnitOfMeasureCode;
        Easting = Length.FromUnit(value.X, unitXY);
        Northing = Length.FromUnit(value.Y, unitXY);
        Height = Length.FromUnit(value.Z, unitZ);
    }

    /// <summary>
    /// Reads the N, E and H children that ToXElement writes, so an element from ToXElement
    /// round-trips.
    /// </summary>
    public Projected3D(XElement element)
    {
        Northing = new Length(element.Element("N"));
        Easting = new Length(element.Element("E"));
        Height = new Length(element.Element("H"));
    }

    /// <summary>
    /// Assigns the source Length values directly, unlike the Projected3D(Projected3D) constructor,
    /// which passes each through the Length copy constructor.
    /// </summary>
    public static Projected3D FromProjected3D(Projected3D value)
    {
        return new Projected3D {
                               Easting = value.Easting,
                               Northing = value.Northing,
                               Height = value.Height
                           };
    }
        

    /// <summary>
    /// A line without exactly five parts, or with an unparsable easting, northing or depth, yields
    /// the zero origin and not Invalid.
    /// </summary>
    public static Projected3D FromXml(string value)
    {
        var returnValue = new Projected3D();

        // xml lines have 5 values separated by commas
        // Easting, Northing, Depth, w, Holding point id

        var parts = value.Split(',');

        if (parts.Length != 5)
            return returnValue;

        // values are in feet and depth is positive down

        double y = 0, z = 0;
        // The && chain stops at the first failed parse, so later values stay 0 but are then
        // ignored.
        var isValid = double.TryParse(parts[0], out var x)
                      && double.TryParse(parts[1], out y)
                      && double.TryParse(parts[2], out z);

        if (isValid)
        {
            returnValue.Easting = Length.FromUsSurveyFeet(x);
            returnValue.Northing = Length.FromUsSurveyFeet(y);
            // Depth is positive down, so it is negated: a depth of 12 feet gives a height of -12
            // feet.
            returnValue.Height = Length.FromFeet(-z);
        }

        return returnValue;
    }
        
    public string ToFormattedString(string separator = ", ")
    {
        const string format = "E {0}";
        var eastingString = string.Format(format, Easting.ToProjected2DString());
        const string northingFormat = "N {0}";
        var northingString = string.Format(northingFormat, Northing.ToProjected2DString());
        const string elevationFormat = "D {0}";
        // Depth is shown, not height, so Height is inverted before formatting under the D label.
        var elevationString = string.Format(elevationFormat, Height.Inverse().ToElevationString());
        return  $"{eastingString}{separator}{northingString}{separator}{elevationString}";
    }

    public Length Easting { get; set; }

    public Length Northing { get; set; }

    public Length Height { get; set; }

    /// <summary>
    /// The getter converts to projected 2D and elevation units; the setter reads values in those
    /// same units, so a get followed by a set keeps the position.
    /// </summary>
    public Point3D Point3D
    {
        get => new Point3D(Easting.Projected2DValue, Northing.Projected2DValue, Height.ElevationValue);

        set
        {
            Easting = new Length(value.X, Projected2D.DefaultHorizontalUnitOfMeasureCode);
            Northing = new Length(value.Y, Projected2D.DefaultHorizontalUnitOfMeasureCode);
            Height = new Length(value.Z, Length.ElevationUnitOfMeasureCode);
        }
    }

    public Point Point => new Point(Easting.Projected2DValue, Northing.Projected2DValue);

    public Projected2D Projected2D => new Projected2D(Easting, Northing);

    /// <summary>
    /// Inverse of Height in both directions: setting Depth to 5 stores Height as the inverse of 5.
    /// </summary>
    public Length Depth
    {
        get => Height.Inverse();

        set => Height = value.Inverse();
    }

    /// <summary>
    /// A position counts as invalid if any one component equals Length.Invalid; Is2DValid ignores
    /// Height.
    /// </summary>
    public bool IsValid => Easting != Length.Invalid
                           && Northing != Length.Invalid
                           && Height != Length.Invalid;

    public bool Is2DValid => Easting != Length.Invalid
                             && Northing != Length.Invalid;

    public override double GetXValue()
    {
        return Easting.Value;
    }

    public override double GetYValue()
    {
        return Northing.Value;
    }

    public override double GetZValue()
    {
        return Height.Value;
    }

    public override bool Equals(object obj)
    {
        // A null argument goes to the base Equals, and a derived type never equals this type.
        if (obj is null) return base.Equals(obj);
            
        if (GetType() != obj.GetType()) return false;

        var value = obj as Projected3D;

        if (!Easting.Equals(value.Easting, 3)) return false;
        if (!Northing.Equals(value.Northing, 3)) return false;
        return Height.Equals(value.Height, 3);
    }

    public override int GetHashCode()
    {
        // Only easting and northing feed the hash; Height does not.
        return Easting.GetHashCode() ^ Northing.GetHashCode();
    }

    public override string ToString()
    {
        return $"E:{Easting}, N:{Northing} H:{Height}";
    }

    public static bool operator ==(Projected3D left, Projected3D right)
    {
        if (ReferenceEquals(left, right)) return true;

        if (left is null || right is null) return false;

        return left.Equals(right);
    }

    public static bool operator !=(Projected3D left, Projected3D right)
    {
        return !(left == right);
    }

    public bool Equals(Projected3D value)
    {
        if (!Easting.Equals(value.Easting, 3)) return false;
        if (!Northing.Equals(value.Northing, 3)) return false;
        return Height.Equals(value.Height, 3);
    }

    public override XElement ToXElement(XName name)
    {
        var returnValue = new XElement(name);

        returnValue.Add(Northing.ToXElement("N"),
                        Easting.ToXElement("E"),
                        Height.ToXElement("H"));


        return returnValue;
    }

    /// <summary>
    /// Linear blend per component: start E 100, end E 200, scaleFactor 0.25 gives E 125. A
    /// scaleFactor outside 0 to 1 throws.
    /// </summary>
    public static Projected3D Interpolate(Projected3D start, Projected3D end, double scaleFactor)
    {
        if (scaleFactor < 0 || scaleFactor > 1) throw new ArgumentNullException();
        var x = start.Easting + (end.Easting - start.Easting) * scaleFactor;
        var y = start.Northing + (end.Northing - start.Northing) * scaleFactor;
        var z = start.Height + (end.Height - start.Height) * scaleFactor;
        return new Projected3D(x, y, z);
    }
}
