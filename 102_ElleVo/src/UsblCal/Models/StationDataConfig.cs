/*
 * Holds one station's settings (name, description, colour, session ids, target location and
 * heading, step location) and fills them from defaults, from another instance or from an XML
 * element. The copy and XML constructors both run the default constructor first, so anything the
 * source leaves unset keeps its default. UpdateFrom and FromXElement overwrite this instance in
 * place and refill its existing SessionId list. Equality compares the stored values field by
 * field.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.UsblCal.Models;

public class StationDataConfig : IEquatable<StationDataConfig>
{
    /// <summary>
    /// Defaults give an in-use station with an empty name, description and session list, and Color
    /// is left at its type default.
    /// </summary>
    public StationDataConfig()
    {
        SessionId = [];
        TargetHeading = Angle.Empty;
        Location = Geographic2D.Default;
        // Center here differs from the Top fallback that FromXElement uses when the element has no
        // StepLocation child, so the two paths can give different values.
        StepLocation = StepLocation.Center;
        Description = string.Empty;
        Name = string.Empty;
        IsUsed = true;
    }

    public StationDataConfig(StationDataConfig other) : this()
    {
        UpdateFrom(other);
    }

    public void UpdateFrom(StationDataConfig other)
    {
        Id = other.Id;
        IsUsed = other.IsUsed;
        Name = other.Name;
        Description = other.Description;
        Color = other.Color;
        // Clearing and refilling keeps this instance's own list, so later edits to one list do not
        // reach the other.
        SessionId.Clear();
        SessionId.AddRange(other.SessionId);
        TargetHeading = other.TargetHeading;
        // A new Geographic2D is built from the source location instead of assigning the source's
        // value directly.
        Location = new Geographic2D(other.Location);
        StepLocation = other.StepLocation;
    }

    public StationDataConfig(XElement element) : this()
    {
        FromXElement(element);
    }

    public void FromXElement(XElement element)
    {
        // A null element leaves every property as it was.
        if (element == null)
        {
            return;
        }

        // Mandatory
        Name = element.GetAttributeValue<string>("Name");

        // Optional
        Description = element.GetAttributeValue("Description", string.Empty);
        // Id is never read from the element and keeps whatever value it already had.
        IsUsed = element.GetAttributeValue("IsUsed", true);
        Color = element.Element("Color").FromColorString(Colors.Cyan);
        // The Angle constructor reads the TargetHeading child and uses 0.0 as its fallback.
        TargetHeading = new Angle(element.Element("TargetHeading"), 0.0);
        var targetLocation = element.Element("TargetLocation");
        Location = (targetLocation != null) ? new Geographic2D(targetLocation) : Geographic2D.Default;
        StepLocation = element.GetElementValue("StepLocation", StepLocation.Top);
        SessionId.Clear();

        var sessionIdElements = element.Elements("SessionId");
        foreach (var sessionIdElement in sessionIdElements)
        {
            // The XElement int cast parses the element text and throws FormatException when the
            // text is not an integer.
            SessionId.Add((int)sessionIdElement);
        }
    }

    #region Class Properties =============================================
    public int Id { get; set; }
    public bool IsUsed { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public Color Color { get; set; }
    public List<int> SessionId { get; set; }
    public Geographic2D Location { get; set; }
    public Angle TargetHeading { get; set; }
    public StepLocation StepLocation { get; set; }
    #endregion Class Properties =============================================

    public bool Equals(StationDataConfig other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // SequenceEqual needs the same ids in the same order, so a list of 1 then 2 is not equal
        // to a list of 2 then 1.
        return Id == other.Id &&
               IsUsed == other.IsUsed &&
               Name == other.Name &&
               Description == other.Description &&
               Color.Equals(other.Color) &&
               SessionId.SequenceEqual(other.SessionId) &&
               TargetHeading.Equals(other.TargetHeading) &&
               Location.Equals(other.Location);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // The exact runtime type is compared, so an instance of a derived class never equals a
        // base instance here.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((StationDataConfig)obj);
    }
}
