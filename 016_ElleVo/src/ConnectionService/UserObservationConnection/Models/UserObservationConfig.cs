/*
 * Holds the editable settings of one user observation: identity, name, description, enabled flag,
 * observation type, unit and value. It round-trips through XML, writing the type and unit by name
 * and resolving them back against the attribute-marked observation types and the units of the
 * type's primary property. The copy constructor copies all seven fields and Equals compares all
 * seven, so a copy equals its source until one of them is edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using static ElleVo.Common.Units.UnitConverter;
using static ElleVo.NavViewCore.Observations.ObservationHelpers;

namespace ElleVo.ConnectionService.UserObservationConnection.Models
{
    internal class UserObservationConfig : IEquatable<UserObservationConfig>
    {
        /// <summary>
        /// Built once, on first use, and sorted by type name. TryCreateObservationType matches on
        /// the simple Name, so if two types shared a name, the first one in this order would win.
        /// </summary>
        private static readonly Lazy<List<Type>> LazyObservationTypes =
            new Lazy<List<Type>>(() =>
                GetObservationTypes(typeof(ObservationPrimaryPropertyTypeAttribute))
                    .OrderBy(i => i.Name).ToList());

        public UserObservationConfig()
        {
            // Every new config gets a fresh Id, and the source pairs configs with its running
            // observations by this Id.
            Id = Guid.NewGuid();
            Name = "User Observation";
            Description = string.Empty;
            IsEnabled = true;
        }

        public UserObservationConfig(UserObservationConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            IsEnabled = other.IsEnabled;
            ObservationType = other.ObservationType;
            Unit = other.Unit;
            Value = other.Value;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsEnabled { get; set; }

        public Type ObservationType { get; set; }

        public double Value { get; set; }

        public Unit Unit { get; set; }

        public static IEnumerable<Type> ObservationTypes => LazyObservationTypes.Value;

        public XElement ToXElement(XName name)
        {
            var xml = new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("IsEnabled", IsEnabled),
                new XElement("Value", Value));

            // Type and Unit are stored by Name only and left out when null, and FromXElement maps
            // those names back to the objects.
            if (ObservationType != null)
                xml.Add(new XElement("ObservationType", ObservationType.Name));

            if (Unit != null)
                xml.Add(new XElement("Unit", Unit.Name));

            return xml;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // The nullable casts give null for a missing element, so each absent field keeps its
            // current value.
            Id = (Guid?) element.Element("Id") ?? Id;
            Name = (string) element.Element("Name") ?? Name;
            Description = (string) element.Element("Description") ?? Description;
            IsEnabled = (bool?) element.Element("IsEnabled") ?? IsEnabled;
            Value = (double?) element.Element("Value") ?? Value;
            // Unlike the fields above, these two are always overwritten. A missing or unknown type
            // name gives null, and a null type gives a null Unit.
            ObservationType = TryCreateObservationType((string) element.Element("ObservationType"));
            Unit = TryCreateUnit(ObservationType, (string) element.Element("Unit"));
        }

        private static Type TryCreateObservationType(string observationTypeName)
        {
            if (observationTypeName == null)
                return null;

            return ObservationTypes.FirstOrDefault(i => i.Name == observationTypeName);
        }

        private static Unit TryCreateUnit(Type observationType, string unitName)
        {
            if (observationType == null)
                return null;

            // A missing or unknown unit name falls back to the first unit of the primary property
            // type, and First throws if that type has no units.
            var units = observationType.GetPrimaryPropertyType().GetUnits();
            return units.FirstOrDefault(i => i.Name == unitName) ??
                   units.First();
        }

        public bool Equals(UserObservationConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Id.Equals(other.Id) &&
                   Name == other.Name &&
                   Description == other.Description &&
                   IsEnabled == other.IsEnabled &&
                   Equals(ObservationType, other.ObservationType) &&
                   Value.Equals(other.Value) &&
                   Equals(Unit, other.Unit);
        }
    }
}
