/*
 * Holds the settings of one USBL calculation: identity, the enabled flag, the ids of the reference
 * body provider and the USBL data source, and the mounting offset with its uncertainty. The
 * settings round-trip through XML with ToXElement and FromXElement, the copy constructor
 * duplicates them, and Equals compares them field by field. UsblCalculation and the factory call
 * ParseId before construction so a config starts with its Id, then FromXElement fills in the rest.
 */
using System;
using System.Xml.Linq;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.Usbl.Models
{
    class UsblCalculationConfig : IEquatable<UsblCalculationConfig>
    {
        /// <summary>
        /// reads the GUID from XML.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Guid ParseId(XElement element)
        {
            // A null element or a missing Id both give null and then a fresh Guid. A present but
            // malformed Id throws FormatException from the explicit conversion.
            var uid = (Guid?) element?.Element("Id");

            if (uid == null)
            {
                return Guid.NewGuid();
            }

            return uid.GetValueOrDefault();

        }

        /// <summary>
        /// Defaults give an enabled config whose two source ids are Guid.Empty and whose offsets
        /// are new Engineering3D values.
        /// </summary>
        public UsblCalculationConfig(Guid id)
        {
            Id = id;
            Name = "Usbl";
            Description = string.Empty;
            Enabled = true;
            Offset = new Engineering3D();
            SigmaOffset = new Engineering3D();
            ReferenceSourceId = Guid.Empty;
            UsblDataSourceId = Guid.Empty;
        }

        /// <summary>
        /// Copies every field; the two offsets are passed through new Engineering3D(...) instead of
        /// being assigned directly.
        /// </summary>
        public UsblCalculationConfig(UsblCalculationConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Enabled = other.Enabled;
            ReferenceSourceId = other.ReferenceSourceId;
            UsblDataSourceId = other.UsblDataSourceId;

            Offset = new Engineering3D(other.Offset);
            SigmaOffset = new Engineering3D(other.SigmaOffset);
        }

        /// <summary>
        /// Set only by the constructors and by FromXElement.
        /// </summary>
        public Guid Id
        {
            get;
            private set;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public Guid ReferenceSourceId
        {
            get;
            set;
        }

        public Guid UsblDataSourceId { get; set; }

        public Engineering3D Offset { get; set; }
        public Engineering3D SigmaOffset { get; set; }

        /// <summary>
        /// Every field becomes a child element. Offset and SigmaOffset write their own nested XML
        /// under those names, which FromXElement reads back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name, 
                                new XElement("Id", Id),
                                new XElement("Name", Name),
                                new XElement("Description", Description),
                                new XElement("Enabled", Enabled),
                                new XElement("ReferenceSourceId", ReferenceSourceId),
                                new XElement("UsblDataSourceId", UsblDataSourceId),
                                Offset.ToXElement("Offset"),
                                SigmaOffset.ToXElement("SigmaOffset"));
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every field unchanged.
            if (element == null)
                return;

            // Each scalar falls back to its current value when its element is missing, so partial
            // XML overrides only what it contains. A present but malformed Guid or bool throws
            // from the explicit conversion.
            Id = (Guid?) element.Element("Id") ?? Id;
            Name = (string) element.Element("Name") ?? Name;
            Description = (string) element.Element("Description") ?? Description;
            Enabled = (bool?) element.Element("Enabled") ?? Enabled;
            ReferenceSourceId = (Guid?) element.Element("ReferenceSourceId") ?? ReferenceSourceId;
            UsblDataSourceId = (Guid?) element.Element("UsblDataSourceId") ?? UsblDataSourceId;

            // Unlike the scalars, both offsets are rebuilt on every call from their child
            // elements, with no fallback to the current values when an element is absent.
            Offset = new Engineering3D(element.Element("Offset"));
            SigmaOffset = new Engineering3D(element.Element("SigmaOffset"));
        }

        /// <summary>
        /// Check for all equity.  
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(UsblCalculationConfig other)
        {
            if (other == null)
            {
                return false;
            }


            // Name and Description use ordinal string equality; the offsets defer to
            // Engineering3D.Equals.
            return Id == other.Id && 
                   Name == other.Name && 
                   Description == other.Description && 
                   Enabled == other.Enabled && 
                   ReferenceSourceId == other.ReferenceSourceId &&
                   UsblDataSourceId == other.UsblDataSourceId &&
                   Offset.Equals(other.Offset) && 
                   SigmaOffset.Equals(other.SigmaOffset);
        }
    }
}
