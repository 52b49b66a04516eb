#nullable enable
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.UsblCal.Models;

/// <summary>
/// Configuration for beacon references (surface or subsea)
/// </summary>
public class BeaconReferenceConfig : IEquatable<BeaconReferenceConfig>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BeaconReferenceConfig"/> class.
    /// </summary>
    public BeaconReferenceConfig()
    {
        Name = "Beacon";
        Description = string.Empty;
        StartingBeaconGeo2D = new Geographic2D(0, 0);
        StartingBeaconElevation = Length.Empty;
        StartingBeaconSigmaEast = Length.FromMetres(50);
        StartingBeaconSigmaNorth = Length.FromMetres(50);
        StartingBeaconSigmaElevation = Length.FromMetres(20);
        IsBeaconDepthFixed = false;
        IsBeaconPositionFixed = false;
        Address = string.Empty;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BeaconReferenceConfig"/> class.
    /// </summary>
    /// <param name="id">Id of this beacon reference</param>
    /// <param name="element">XML element used to build instance</param>
    public BeaconReferenceConfig(int id, XElement element)
        : this()
    {
        Id = id;
        // Id is never read from XML; it comes only from the caller.
        FromXElement(element);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BeaconReferenceConfig"/> class.
    /// </summary>
    /// <param name="other">Other instance to copy</param>
    public BeaconReferenceConfig(BeaconReferenceConfig other)
    {
        // This relies on UpdateFrom setting every property. A new property must also be added to
        // UpdateFrom, FromXElement and Equals.
        UpdateFrom(other);
    }

    /// <summary>
    /// Updates this instance's value from another instance
    /// </summary>
    /// <param name="other">Other config to update values from</param>
    public void UpdateFrom(BeaconReferenceConfig other)
    {
        // Id is copied as well, so a copy compares equal to its source under Equals.
        Id = other.Id;
        Name = other.Name;
        Description = other.Description;
        // Builds a new Geographic2D from the other position instead of assigning it. The Length
        // values below are assigned directly.
        StartingBeaconGeo2D = new Geographic2D(other.StartingBeaconGeo2D);
        StartingBeaconElevation = other.StartingBeaconElevation;
        Address = other.Address;
        StartingBeaconSigmaEast = other.StartingBeaconSigmaEast;
        StartingBeaconSigmaNorth = other.StartingBeaconSigmaNorth;
        StartingBeaconSigmaElevation = other.StartingBeaconSigmaElevation;
        IsBeaconDepthFixed = other.IsBeaconDepthFixed;
        IsBeaconPositionFixed = other.IsBeaconPositionFixed;
    }

    /// <summary>
    /// Parses an element to populate this instance values
    /// </summary>
    /// <param name="element">Element to parse</param>
    public void FromXElement(XElement element)
    {
        // A missing name falls back to the same "Beacon" the default constructor uses.
        Name = (string?)element.Element(nameof(Name)) ?? "Beacon";
        Description = (string?)element.Element(nameof(Description)) ?? string.Empty;
        // A missing element gives Geographic2D.Invalid, not the (0, 0) the default constructor
        // uses. The same applies to elevation, which gets Invalid rather than Empty.
        StartingBeaconGeo2D = element.Element("BeaconPosition") != null
            ? new Geographic2D(element.Element("BeaconPosition")!)
            : Geographic2D.Invalid;
        StartingBeaconElevation = element.Element("BeaconElevation") != null
            ? new Length(element.Element("BeaconElevation")!)
            : Length.Invalid;
        Address = element.GetElementValue<string>(nameof(Address));
        // Each fallback is the property's current value, so a missing sigma element keeps what the
        // instance already held. The id/XElement constructor runs the default constructor first,
        // so the 50 m and 20 m defaults apply there.
        StartingBeaconSigmaEast = new Length(element.Element(nameof(StartingBeaconSigmaEast)), StartingBeaconSigmaEast);
        StartingBeaconSigmaNorth = new Length(element.Element(nameof(StartingBeaconSigmaNorth)), StartingBeaconSigmaNorth);
        StartingBeaconSigmaElevation = new Length(element.Element(nameof(StartingBeaconSigmaElevation)), StartingBeaconSigmaElevation);
        // A missing flag reads as false, as in the default constructor. Text that is not a valid
        // boolean makes the cast throw.
        IsBeaconPositionFixed = (bool?)element.Element(nameof(IsBeaconPositionFixed)) ?? false;
        IsBeaconDepthFixed = (bool?)element.Element(nameof(IsBeaconDepthFixed)) ?? false;
    }

    /// <summary>
    /// Gets or sets the record id
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the display name of the record
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the description of the record
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the Usbl position
    /// </summary>
    public Geographic2D StartingBeaconGeo2D { get; set; }

    /// <summary>
    /// Gets or sets the beacon elevation
    /// </summary>
    public Length StartingBeaconElevation { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the beacon position is considered to be None Calculatable and type-A
    /// </summary>
    public bool IsBeaconPositionFixed { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the Depth is considered to be None Calculatable and type-A
    /// </summary>
    public bool IsBeaconDepthFixed { get; set; }

    /// <summary>
    /// Gets or sets the starting East-West standard deviation
    /// </summary>
    public Length StartingBeaconSigmaEast { get; set; }

    /// <summary>
    /// Gets or sets the starting North-South standard deviation
    /// </summary>
    public Length StartingBeaconSigmaNorth { get; set; }

    /// <summary>
    /// Gets or sets the starting elevation standard deviation
    /// </summary>
    public Length StartingBeaconSigmaElevation { get; set; }

    /// <summary>
    /// Gets or sets the address of the beacon
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// Does this instance equal another
    /// </summary>
    /// <param name="other">Other instance</param>
    /// <returns>True if this instance's values equal the other instance</returns>
    public bool Equals(BeaconReferenceConfig? other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Id takes part in equality, so two configs with identical settings but different ids are
        // not equal.
        return Id.Equals(other.Id) &&
               Name == other.Name &&
               Description == other.Description &&
               StartingBeaconGeo2D.Equals(other.StartingBeaconGeo2D) &&
               StartingBeaconElevation.Equals(other.StartingBeaconElevation) &&
               IsBeaconPositionFixed == other.IsBeaconPositionFixed &&
               IsBeaconDepthFixed == other.IsBeaconDepthFixed &&
               StartingBeaconSigmaEast.Equals(other.StartingBeaconSigmaEast) &&
               StartingBeaconSigmaNorth.Equals(other.StartingBeaconSigmaNorth) &&
               StartingBeaconSigmaElevation.Equals(other.StartingBeaconSigmaElevation) &&
               Address == other.Address;
    }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requires the exact runtime type, so a derived instance never equals a base one. This
        // keeps a.Equals(b) and b.Equals(a) in agreement.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((BeaconReferenceConfig)obj);
    }
}
