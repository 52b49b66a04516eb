/*
 * Holds one sensor's settings for the geo-reference lever arm calculation, writes them to XML and
 * reads them back, and compares them by value. ToXElement and Create mirror each other: Id goes
 * into an attribute, the other settings into child elements, and Rotation into X, Y and Z angle
 * elements. CreateNext and the copy constructor let the sensor list grow from an existing entry.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using LeverArm = ElleVo.NavViewCore.Sensors.LeverArm;
using ElleVo.Common.Units;
using Rotation = ElleVo.Calculations.RigidBody.Models.Rotation;

namespace ElleVo.Calculations.GeoRefLeverArm.Models
{
    /// <summary>
    /// One sensor of a geo-reference lever arm calculation: the lever arm data source it reads and
    /// the sensor's mounting lever arm and rotation on the reference body.
    /// </summary>
    internal class SensorConfig : IEquatable<SensorConfig>
    {
        /// <summary>
        /// Create starts from these values; the lever arm made here is the object that
        /// LeverArm.FromXElement later reads into.
        /// </summary>
        public SensorConfig()
        {
            Id = Guid.NewGuid();
            Name = "Sensor 1";
            Description = string.Empty;
            IsEnabled = true;
            DataSourceId = Guid.Empty;
            LeverArm = new LeverArm();
            Rotation = new Rotation();
        }

        /// <summary>
        /// Keeps other's Id, so the copy equals the original until it is edited. LeverArm and
        /// Rotation are new objects constructed from other's rather than shared references.
        /// </summary>
        public SensorConfig(SensorConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            IsEnabled = other.IsEnabled;
            DataSourceId = other.DataSourceId;
            LeverArm = new LeverArm(other.LeverArm);
            Rotation = new Rotation(other.Rotation);
        }

        /// <summary>
        /// A new sensor with its own Id that takes the settings of previous and the next number in
        /// its name ("Sensor 2" after "Sensor 1"); with no previous sensor, the defaults.
        /// </summary>
        public static SensorConfig CreateNext(SensorConfig previous)
        {
            if (previous == null)
                return new SensorConfig();

            // The lazy first group leaves every trailing digit to the second, so "Sensor 12"
            // splits into "Sensor " and "12" and becomes "Sensor 13", and "Sensor 09" becomes
            // "Sensor 10". A name without trailing digits, such as "Pump", gets " 2" appended; a
            // null name also fails the match and yields " 2".
            var match = Regex.Match(previous.Name ?? string.Empty, @"^(.*?)(\d+)$");
            return new SensorConfig(previous)
            {
                Id = Guid.NewGuid(),
                Name = match.Success
                    ? match.Groups[1].Value + (int.Parse(match.Groups[2].Value) + 1)
                    : previous.Name + " 2"
            };
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
        public Guid DataSourceId { get; set; }
        public LeverArm LeverArm { get; set; }
        public Rotation Rotation { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("IsEnabled", IsEnabled),
                new XElement("DataSourceId", DataSourceId),
                LeverArm.ToXElement("LeverArm"),
                new XElement("Rotation",
                    Rotation.X.ToXElement("X"),
                    Rotation.Y.ToXElement("Y"),
                    Rotation.Z.ToXElement("Z")));
        }

        /// <summary>
        /// A missing Rotation element, or any missing angle inside it, gives Angle.Zero for that
        /// axis. Description, IsEnabled and DataSourceId fall back to the constructor defaults when
        /// their elements are absent.
        /// </summary>
        public static SensorConfig Create(XElement element)
        {
            var config = new SensorConfig();
            config.Id = (Guid?)element.Attribute("Id") ?? config.Id;
            config.Name = (string)element.Element("Name") ?? config.Name;
            config.Description = (string)element.Element("Description") ?? string.Empty;
            config.IsEnabled = (bool?)element.Element("IsEnabled") ?? true;
            config.DataSourceId = (Guid?)element.Element("DataSourceId") ?? Guid.Empty;
            config.LeverArm.FromXElement(element.Element("LeverArm"));
            var rotation = element.Element("Rotation");
            config.Rotation.X = (Angle?)rotation?.Element("X") ?? Angle.Zero;
            config.Rotation.Y = (Angle?)rotation?.Element("Y") ?? Angle.Zero;
            config.Rotation.Z = (Angle?)rotation?.Element("Z") ?? Angle.Zero;
            return config;
        }

        /// <summary>
        /// LeverArm and Rotation go through the static object.Equals, which is true for two nulls,
        /// false for one null, and otherwise calls their Equals override.
        /// </summary>
        public bool Equals(SensorConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id == other.Id
                   && Name == other.Name
                   && Description == other.Description
                   && IsEnabled == other.IsEnabled
                   && DataSourceId == other.DataSourceId
                   && Equals(LeverArm, other.LeverArm)
                   && Equals(Rotation, other.Rotation);
        }

        public override bool Equals(object obj) => obj is SensorConfig other && Equals(other);

        /// <summary>
        /// Only Id is hashed; equal sensors always share an Id, so this agrees with Equals.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();
    }
}
