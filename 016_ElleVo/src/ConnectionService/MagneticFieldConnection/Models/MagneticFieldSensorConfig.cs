/*
 * Holds the settings for one magnetic field sensor and round-trips them through XML. An instance
 * starts from defaults, from a copy of another instance, or from Create, which lays an XML element
 * over the defaults. CreateNext derives a sibling config from a selected one. Two configs are
 * equal when every property matches, with the two float range values matched within 0.001.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Sensors;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models;

internal class MagneticFieldSensorConfig : IEquatable<MagneticFieldSensorConfig>
{
    /// <summary>
    /// Bin size bounds of 0.1 m and 10 m. Neither the BinSize setter nor FromXElement in this class
    /// applies them.
    /// </summary>
    public static readonly Length MinBinSize = Length.FromMetres(0.1);
    public static readonly Length MaxBinSize = Length.FromMetres(10.0);

    /// <summary>
    /// Defaults are set first, so any child element missing from the XML keeps its constructor
    /// value. A null element returns a plain default config.
    /// </summary>
    public static MagneticFieldSensorConfig Create(XElement element)
    {
        var sensor = new MagneticFieldSensorConfig();
        sensor.FromXElement(element);
        return sensor;
    }

    /// <summary>
    /// A null selection gives a fresh default config. Otherwise the copy constructor clones every
    /// setting, including new LeverArm and Rotation instances. A new Id is then assigned so the
    /// sibling never equals its source, and its name comes from IncrementAlphanumeric applied to
    /// the source name.
    /// </summary>
    public static MagneticFieldSensorConfig CreateNext(MagneticFieldSensorConfig selectedItem)
    {
        if (selectedItem == null)
            return new MagneticFieldSensorConfig();
        return new MagneticFieldSensorConfig(selectedItem)
        {
            Id = Guid.NewGuid(),
            Name = StringExtensions.IncrementAlphanumeric(selectedItem.Name)
        };
    }

    /// <summary>
    /// Every new config gets its own random Id. Auto range is on, and the manual range is preset to
    /// 0 through 100000.
    /// </summary>
    public MagneticFieldSensorConfig()
    {
        Id = Guid.NewGuid();
        Name = "Magnetic Field";
        Description = string.Empty;
        IsEnabled = true;
        DataSourceId = Guid.Empty;
        PropertyName = string.Empty;
        UnitCode = 0;
        Scale = 1.0;
        LeverArm = new LeverArm();
        Rotation = new Rotation();
        BinSize = Length.FromMetres(0.5);
        Palette = "Inferno";
        AutoRange = true;
        MinRange = 0f;
        MaxRange = 100000f;
    }

    /// <summary>
    /// Id is copied too, so a copy compares equal to its source until something changes. LeverArm
    /// and Rotation are rebuilt through their own constructors rather than shared. A null argument
    /// throws NullReferenceException on the first property read.
    /// </summary>
    public MagneticFieldSensorConfig(MagneticFieldSensorConfig other)
    {
        Id = other.Id;
        Name = other.Name;
        Description = other.Description;
        IsEnabled = other.IsEnabled;
        DataSourceId = other.DataSourceId;
        PropertyName = other.PropertyName;
        UnitCode = other.UnitCode;
        Scale = other.Scale;
        LeverArm = new LeverArm(other.LeverArm);
        Rotation = new Rotation(other.Rotation);
        BinSize = other.BinSize;
        Palette = other.Palette;
        AutoRange = other.AutoRange;
        MinRange = other.MinRange;
        MaxRange = other.MaxRange;
    }

    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public bool IsEnabled { get; set; }
    public Guid DataSourceId { get; set; }
    public string PropertyName { get; set; }
    public int UnitCode { get; set; }
    public double Scale { get; set; }
    public LeverArm LeverArm { get; set; }
    public Rotation Rotation { get; set; }
    public Length BinSize { get; set; }
    public string Palette { get; set; }
    public bool AutoRange { get; set; }
    public float MinRange { get; set; }
    public float MaxRange { get; set; }

    /// <summary>
    /// Child element names match the ones FromXElement reads, so the output can be loaded back.
    /// LeverArm, Rotation and BinSize write their own subtrees.
    /// </summary>
    public XElement ToXElement(XName name) =>
        new XElement(name,
            new XElement("Id", Id),
            new XElement("Name", Name),
            new XElement("Description", Description),
            new XElement("IsEnabled", IsEnabled),
            new XElement("DataSourceId", DataSourceId),
            new XElement("PropertyName", PropertyName),
            new XElement("UnitCode", UnitCode),
            new XElement("Scale", Scale),
            LeverArm.ToXElement("LeverArm"),
            Rotation.ToXElement("Rotation"),
            BinSize.ToXElement("BinSize"),
            new XElement("Palette", Palette),
            new XElement("AutoRange", AutoRange),
            new XElement("MinRange", MinRange),
            new XElement("MaxRange", MaxRange)
        );

    /// <summary>
    /// Casting a missing element to a nullable type yields null, so the ?? keeps the current value.
    /// Partial XML therefore overwrites only the fields it contains. A present element whose text
    /// fails to parse makes the XElement conversion throw.
    /// </summary>
    public void FromXElement(XElement element)
    {
        if (element == null)
            return;

        Id = (Guid?)element.Element("Id") ?? Id;
        Name = (string)element.Element("Name") ?? Name;
        Description = (string)element.Element("Description") ?? Description;
        IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
        DataSourceId = (Guid?)element.Element("DataSourceId") ?? DataSourceId;
        PropertyName = (string)element.Element("PropertyName") ?? PropertyName;
        UnitCode = (int?)element.Element("UnitCode") ?? UnitCode;
        Scale = (double?)element.Element("Scale") ?? Scale;
        // LeverArm and Rotation are updated in place, not replaced, so they keep their object
        // identity.
        LeverArm.FromXElement(element.Element("LeverArm"));
        Rotation.FromXElement(element.Element("Rotation"));
        BinSize = (Length?)element.Element("BinSize") ?? BinSize;
        Palette = (string)element.Element("Palette") ?? Palette;
        AutoRange = (bool?)element.Element("AutoRange") ?? AutoRange;
        MinRange = (float?)element.Element("MinRange") ?? MinRange;
        MaxRange = (float?)element.Element("MaxRange") ?? MaxRange;
    }

    /// <summary>
    /// Scale must match exactly. MinRange and MaxRange only need to differ by less than 0.001, so
    /// MinRange 1.0 and 1.0005 compare equal. LeverArm and Rotation are compared through their own
    /// Equals.
    /// </summary>
    public bool Equals(MagneticFieldSensorConfig? other)
    {
        if (other is null)
            return false;
        if (ReferenceEquals(this, other))
            return true;

        return Id.Equals(other.Id) && Name == other.Name && Description == other.Description &&
               IsEnabled == other.IsEnabled && DataSourceId.Equals(other.DataSourceId) &&
               PropertyName == other.PropertyName && UnitCode == other.UnitCode && Scale.Equals(other.Scale) &&
               Equals(LeverArm, other.LeverArm) && Equals(Rotation, other.Rotation) && BinSize == other.BinSize &&
               Palette == other.Palette &&
               AutoRange == other.AutoRange && Math.Abs(MinRange - other.MinRange) < 0.001 &&
               Math.Abs(MaxRange - other.MaxRange) < 0.001;
    }

    public override bool Equals(object obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        // The exact type check means an instance of a derived type never equals a base instance,
        // even with identical fields.
        return obj.GetType() == GetType() && Equals((MagneticFieldSensorConfig)obj);
    }

    /// <summary>
    /// Each property is folded in as hash = hash * 397 XOR fieldHash. The unchecked block lets the
    /// multiplication wrap on overflow instead of throwing. Null strings and null nested objects
    /// add 0.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = Id.GetHashCode();
            hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ IsEnabled.GetHashCode();
            hashCode = (hashCode * 397) ^ DataSourceId.GetHashCode();
            hashCode = (hashCode * 397) ^ (PropertyName != null ? PropertyName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ UnitCode;
            hashCode = (hashCode * 397) ^ Scale.GetHashCode();
            hashCode = (hashCode * 397) ^ (LeverArm != null ? LeverArm.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Rotation != null ? Rotation.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ BinSize.GetHashCode();
            hashCode = (hashCode * 397) ^ Palette.GetHashCode();
            hashCode = (hashCode * 397) ^ AutoRange.GetHashCode();
            hashCode = (hashCode * 397) ^ MinRange.GetHashCode();
            hashCode = (hashCode * 397) ^ MaxRange.GetHashCode();
            return hashCode;
        }
    }
}
