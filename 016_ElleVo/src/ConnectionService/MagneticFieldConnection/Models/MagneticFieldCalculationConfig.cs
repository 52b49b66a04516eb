/*
 * Holds the settings for one magnetic field calculation, including its list of sensors and a row
 * version marker, and converts them to and from XML. Create starts from the constructor defaults
 * and then lets FromXElement overwrite whatever the element supplies. The copy constructor builds
 * a new sensor list from new sensor objects, so editing the copy's sensors does not touch the
 * source. ToXElement writes the same element names that FromXElement reads. Equality and hashing
 * look at identity, text, flags, reference source and sensors, but not at RowVersion.
 */
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    internal class MagneticFieldCalculationConfig : IEquatable<MagneticFieldCalculationConfig>
    {
        /// <summary>
        /// Loads XElement and returns a new MagneticFieldCalculationConfig instance with that information
        /// </summary>
        public static MagneticFieldCalculationConfig Create(XElement element)
        {
            // Defaults are set first, so any element missing from the XML keeps its default value,
            // and a null element yields a plain default instance.
            var configInstance = new MagneticFieldCalculationConfig();
            configInstance.FromXElement(element);
            return configInstance;
        }
        public MagneticFieldCalculationConfig()
        {
            // Every default instance gets a fresh Id, and Equals compares Id, so two separately
            // built default configs never compare equal.
            Id = Guid.NewGuid();
            Name = "Magnetic Field Calculation";
            Description = string.Empty;
            IsEnabled = true;
            // RowVersion is left null here, so a new instance reports IsUpdated as true.
            ReferenceBodyDataSourceId = System.Guid.Empty;
            Sensors = new List<MagneticFieldSensorConfig>();
            IsTelvalor = false;
        }

        public MagneticFieldCalculationConfig(MagneticFieldCalculationConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            IsEnabled = other.IsEnabled;
            ReferenceBodyDataSourceId = other.ReferenceBodyDataSourceId;
            Sensors = other.Sensors.Select(i => new MagneticFieldSensorConfig(i)).ToList();
            IsTelvalor = other.IsTelvalor;
            RowVersion = other.RowVersion;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
        public Guid ReferenceBodyDataSourceId { get; set; }
        public TimeSpan VehicleMinUpdateInterval { get; set; } = TimeSpan.FromMilliseconds(250);
        public List<MagneticFieldSensorConfig> Sensors { get; set; }
        public string RowVersion { get; set; }
        /// <summary>
        /// Reads true while RowVersion is null or empty. Setting true clears RowVersion to empty.
        /// Setting false changes nothing, so only assigning a non-empty RowVersion makes this
        /// false.
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                return string.IsNullOrEmpty(RowVersion);
            }

            set
            {
                if(value)
                {
                    RowVersion = string.Empty;
                }
            }
        }
        public bool IsTelvalor { get; set; }
        


        /// <summary>
        /// Converts class properties to XML serialization
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var xElement = new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("IsEnabled", IsEnabled),
                new XElement("ReferenceBodyDataSourceId", ReferenceBodyDataSourceId),
                new XElement("IsTelvalor", IsTelvalor));
            // An empty sensor list writes no Sensors element at all. Sensors must not be null
            // here, or Any throws.
            if (Sensors.Any())
            {
                xElement.Add(Sensors.ToArrayXElement(i => i.ToXElement("Sensor"), "Sensors"));
            }
            // With no RowVersion the element is omitted, so reading the XML back gives an empty
            // RowVersion and IsUpdated true.
            if (!string.IsNullOrEmpty(RowVersion))
                xElement.Add(new XElement("RowVersion", RowVersion));
            return xElement;
        }

        /// <summary>
        /// Loads XML serialization and sets class properties to match
        /// </summary>
        public void FromXElement(XElement element)
        {
            // A null element leaves every property as it was.
            if (element == null)
                return;
            // A missing element casts to null and keeps the current value. Content that does not
            // parse as the target type throws a FormatException.
            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            ReferenceBodyDataSourceId = (Guid?)element.Element("ReferenceBodyDataSourceId") ?? ReferenceBodyDataSourceId;
            // Unlike the other properties, Sensors has no fallback to its current value and is
            // always replaced by what the extension reads.
            Sensors = element.Element("Sensors").FromArrayXElement(MagneticFieldSensorConfig.Create, "Sensor").ToList();
            // A missing RowVersion resets to empty rather than keeping the current value, which
            // marks the instance as updated.
            RowVersion = (string)element.Element("RowVersion") ?? string.Empty;
            IsTelvalor = (bool?)element.Element("IsTelvalor") ?? IsTelvalor;
        }
        
        /// <summary>
        /// Compares a specific instance of MagneticFieldCalculationConfig to another for equality
        /// </summary>
        public bool Equals(MagneticFieldCalculationConfig other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            // RowVersion is not compared, so a saved and an unsaved config with the same content
            // are equal.
            var shallowEquality = Id.Equals(other.Id) && Name == other.Name && Description == other.Description &&
                                 IsEnabled == other.IsEnabled;
            var deepEquality = shallowEquality && ReferenceBodyDataSourceId.Equals(other.ReferenceBodyDataSourceId) &&
                              Sensors.EqualsAll(other.Sensors);

            return shallowEquality && deepEquality && IsTelvalor == other.IsTelvalor;
        }

        /// <summary>
        /// Compares a specific instance of MagneticFieldCalculationConfig to another for equality
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (ReferenceEquals(this, obj)) return true;

            // The exact runtime types must match, so an object of a derived type never equals a
            // base instance.
            if (obj.GetType() != GetType()) return false;

            return Equals((MagneticFieldCalculationConfig)obj);
        }

        /// <summary>
        /// Returns hash code in case this needs to be used in HashSet or Dictionary collections
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // The unchecked block lets the multiply and XOR steps wrap on overflow instead of
                // throwing.
                var hashCode = Id.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ IsEnabled.GetHashCode();
                hashCode = (hashCode * 397) ^ ReferenceBodyDataSourceId.GetHashCode();
                // Only the sensor count is hashed, so configs that differ only in their sensor
                // settings get the same hash.
                hashCode = (hashCode * 397) ^ (Sensors != null ? Sensors.Count.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ IsTelvalor.GetHashCode();
                return hashCode;
            }
        }
    }
}
