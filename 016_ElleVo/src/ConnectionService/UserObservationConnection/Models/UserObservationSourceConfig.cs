/*
 * Holds a user observation source's settings and round-trips them through XML. ToXElement writes
 * Id, Name and Description as child elements, RowVersion as an attribute and observations under an
 * Observations element. FromXElement reads the same layout and keeps current values for missing
 * children. A null or empty RowVersion marks the config as updated. Equality compares every field
 * and the observation lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
namespace ElleVo.ConnectionService.UserObservationConnection.Models
{
    internal class UserObservationSourceConfig : IEquatable<UserObservationSourceConfig>
    {
        public UserObservationSourceConfig()
        {
            Id = Guid.NewGuid();
            Name = "User Observation Source";
            Description = String.Empty;
            UserObservations = new List<UserObservationConfig>();
        }
        public UserObservationSourceConfig(UserObservationSourceConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            RowVersion = other.RowVersion;
            // Each observation is rebuilt through its copy constructor, so the two lists do not
            // share observation instances.
            UserObservations = new List<UserObservationConfig>(other.UserObservations.Select(i => new UserObservationConfig(i)));
        }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string RowVersion { get; set; }
        public bool IsUpdated
        {
            // Setting true clears RowVersion; setting false changes nothing, since the flag is
            // derived from RowVersion alone.
            get { return String.IsNullOrEmpty(RowVersion); }
            set
            {
                if (value)
                {
                    RowVersion = String.Empty;
                }
            }
        }
        public List<UserObservationConfig> UserObservations { get; set; }
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description)
                );

            // RowVersion is written only when non-empty, and Observations only when the list has
            // at least one entry.
            if (!String.IsNullOrEmpty(RowVersion))
            {
                element.Add(new XAttribute("RowVersion", RowVersion));
            }
            if (UserObservations.Any())
            {
                var observations = new XElement("Observations");
                foreach (var observation in UserObservations)
                {
                    observations.Add(observation.ToXElement("Observation"));
                }
                element.Add(observations);
            }

            return element;
        }
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing Id, Name or Description keeps the current value. A missing RowVersion
            // becomes String.Empty, so IsUpdated reads true after loading.
            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            RowVersion = (string)element.Attribute("RowVersion") ?? String.Empty;

            var observations = element.Element("Observations");
            if (observations != null)
            {
                // Parsed observations are appended to the existing list; an observation whose
                // parsing throws is skipped, and the rest still load.
                foreach (var el in observations.Elements("Observation"))
                {
                    try
                    {
                        var config = new UserObservationConfig();
                        config.FromXElement(el);
                        UserObservations.Add(config);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        public bool Equals(UserObservationSourceConfig other)
        {
            if (other == null)
            {
                return false;
            }
            // The same instance short-circuits to true; otherwise all five members must match, the
            // observation lists through EqualsAll.
            if (this == other)
            {
                return true;
            }
            return Id.Equals(other.Id) &&
                   Name == other.Name &&
                   Description == other.Description &&
                   RowVersion == other.RowVersion &&
                   UserObservations.EqualsAll(other.UserObservations);
        }
    }
}
