/*
 * Holds one geo-reference lever arm calculation's settings and its sensor list, writes them to XML
 * and reads them back, and compares them by value. Create starts from the defaults and then
 * overlays whatever FromXElement finds. The copy constructor keeps the same Id but gives the copy
 * its own SensorConfig objects, so editing the copy's sensor list does not change the original's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Calculations.GeoRefLeverArm.Models
{
    /// <summary>
    /// Settings of a geo-reference lever arm calculation: the reference rigid body and its sensors.
    /// Id and Type are written as attributes of the calculation's element by Calculation.ToXElement.
    /// </summary>
    internal class CalculationConfig : IEquatable<CalculationConfig>
    {
        /// <summary>
        /// FromXElement falls back to these same defaults, except for Name and Id, which fall back
        /// to the object's current values.
        /// </summary>
        public CalculationConfig()
        {
            Id = Guid.NewGuid();
            Name = Calculation.CalculationTypeDisplayName;
            Description = string.Empty;
            IsEnabled = true;
            ReferenceBodyDataSourceId = Guid.Empty;
            Sensors = new List<SensorConfig>();
        }

        public CalculationConfig(CalculationConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            IsEnabled = other.IsEnabled;
            ReferenceBodyDataSourceId = other.ReferenceBodyDataSourceId;
            Sensors = other.Sensors.Select(i => new SensorConfig(i)).ToList();
        }

        public static CalculationConfig Create(XElement element)
        {
            var config = new CalculationConfig();
            config.FromXElement(element);
            return config;
        }

        public string Type => Calculation.CalculationType;
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
        public Guid ReferenceBodyDataSourceId { get; set; }
        public List<SensorConfig> Sensors { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("IsEnabled", IsEnabled),
                new XElement("ReferenceBodyDataSourceId", ReferenceBodyDataSourceId),
                new XElement("Sensors", Sensors.Select(i => i.ToXElement("Sensor"))));
        }

        /// <summary>
        /// A null element returns with every property unchanged. Otherwise Id and Name keep their
        /// current values when absent, while Description, IsEnabled, ReferenceBodyDataSourceId and
        /// Sensors reset to their defaults. Reading into an existing config therefore empties its
        /// sensor list if the element has no Sensors child.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Id = (Guid?)element.Attribute("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? string.Empty;
            IsEnabled = (bool?)element.Element("IsEnabled") ?? true;
            ReferenceBodyDataSourceId = (Guid?)element.Element("ReferenceBodyDataSourceId") ?? Guid.Empty;
            Sensors = element.Element("Sensors")?.Elements("Sensor").Select(SensorConfig.Create).ToList()
                      ?? new List<SensorConfig>();
        }

        /// <summary>
        /// SequenceEqual checks order as well as content, so the same sensors in another order make
        /// two configs unequal; each pair goes through SensorConfig's own Equals.
        /// </summary>
        public bool Equals(CalculationConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id == other.Id
                   && Name == other.Name
                   && Description == other.Description
                   && IsEnabled == other.IsEnabled
                   && ReferenceBodyDataSourceId == other.ReferenceBodyDataSourceId
                   && Sensors.SequenceEqual(other.Sensors);
        }

        public override bool Equals(object obj) => obj is CalculationConfig other && Equals(other);

        /// <summary>
        /// Hashing on Id alone agrees with Equals, because equal configs always share an Id.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();
    }
}
