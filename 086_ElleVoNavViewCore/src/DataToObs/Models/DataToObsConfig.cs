/*
 * Holds one data-to-observation map and carries it to and from XML. Copying and XML loading both
 * build each property map through ObsPropertyMapConfigBase.Create, so the result holds no map
 * object from its source. Equality compares all four members, with the property maps in order,
 * while the hash uses only Id, so equal configs hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    /// <summary>
    /// One data-to-observation map: which observation type to publish, under what name, and where
    /// each of its properties takes its value from.
    /// </summary>
    public class DataToObsConfig : IEquatable<DataToObsConfig>
    {
        public DataToObsConfig()
        {
            // Every instance starts with a fresh Id; the copy and XML constructors then overwrite
            // it.
            Id = Guid.NewGuid();
            Name = string.Empty;
            Properties = new List<ObsPropertyMapConfigBase>();
        }

        /// <summary>
        /// Deep copy with the same Id; each property map is copied, not shared.
        /// </summary>
        public DataToObsConfig(DataToObsConfig other) : this()
        {
            UpdateFrom(other);
        }

        public DataToObsConfig(XElement element) : this()
        {
            FromXElement(element);
        }

        public Guid Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The observation type published; it must derive from Observation.
        /// </summary>
        public Type ObservationType { get; set; }

        public List<ObsPropertyMapConfigBase> Properties { get; set; }

        public void UpdateFrom(DataToObsConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            ObservationType = other.ObservationType;
            Properties = other.Properties.Select(ObsPropertyMapConfigBase.Create).ToList();
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute(nameof(Id), Id),
                new XElement(nameof(Name), Name ?? string.Empty),
                new XElement(nameof(ObservationType), ObservationType?.AssemblyQualifiedName ?? string.Empty));
            var properties = new XElement(nameof(Properties));
            foreach (var property in Properties)
            {
                properties.Add(property.ToXElement("Property"));
            }

            element.Add(properties);
            return element;
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves the current values, including the constructor defaults,
            // unchanged.
            if (element == null)
            {
                return;
            }

            // Without an Id attribute a new Guid is made, so loading the same Id-less XML twice
            // gives configs that are not equal.
            Id = (Guid?)element.Attribute(nameof(Id)) ?? Guid.NewGuid();
            Name = (string)element.Element(nameof(Name)) ?? string.Empty;
            var typeName = (string)element.Element(nameof(ObservationType));
            // Type.GetType returns null when the assembly-qualified name cannot be resolved, so an
            // unknown type loads as null.
            ObservationType = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName);
            // A missing Properties element gives an empty list rather than null.
            Properties = element.Element(nameof(Properties))?.Elements("Property")
                .Select(ObsPropertyMapConfigBase.Create).ToList() ?? new List<ObsPropertyMapConfigBase>();
        }

        public bool Equals(DataToObsConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Order counts: the same property maps listed in another order make the configs
            // unequal.
            return Id == other.Id
                && Name == other.Name
                && ObservationType == other.ObservationType
                && Properties.SequenceEqual(other.Properties);
        }

        public override bool Equals(object obj) => Equals(obj as DataToObsConfig);

        public override int GetHashCode() => Id.GetHashCode();
    }
}
