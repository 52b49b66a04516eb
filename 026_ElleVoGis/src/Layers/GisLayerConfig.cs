/*
 * Holds the persisted settings shared by every GIS layer and moves them to and from XML.
 * ToXElement writes one child element per property. FromXElement reads each value through a chain
 * of alternate element or attribute names and keeps the current value when none is present, so a
 * partial element updates only what it carries. The copy constructor lets derived configs be
 * cloned, and Equals compares every stored property so an edited copy can be checked against the
 * original.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using System.Xml.Linq;
using ElleVo.Gis.Layers;

namespace ElleVo.Gis.Layers
{
    internal abstract class GisLayerConfig : IEquatable<GisLayerConfig>
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public string RowVersion { get; set; } = string.Empty;
        /// <summary>
        /// An empty or null RowVersion counts as updated. Setting true clears it, while setting
        /// false does nothing, so only assigning a non-empty RowVersion makes this false again.
        /// </summary>
        public bool IsUpdated
        {
            get => string.IsNullOrEmpty(RowVersion);
            set
            {
                if (value) RowVersion = string.Empty;
            }
        }

        public int SequenceNumber { get; set; }

        private double _opacity = 1;
        public double Opacity
        {
            get => _opacity;
            // The value passes through MathHelpers.Clamp with bounds 0 and 1 before it is stored;
            // the copy constructor and FromXElement also assign through this setter.
            set => _opacity = MathHelpers.Clamp(value, 0, 1);
        }

        public int CrsId { get; set; }
        protected GisLayerConfig() { }

        protected GisLayerConfig(GisLayerConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Category = other.Category;
            RowVersion = other.RowVersion;
            CrsId = other.CrsId;
            SequenceNumber = other.SequenceNumber;
            Opacity = other.Opacity;
        }

        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                                new XElement("Id", Id),
                                new XElement("Name", Name),
                                new XElement("Category", Category),
                                new XElement("CrsId", CrsId),
                                new XElement("SequenceNumber", SequenceNumber),
                                new XElement("Opacity", Opacity)
                                );
            // RowVersion is written only when it holds non-whitespace text, so a config marked as
            // updated serializes without it.
            if (!string.IsNullOrWhiteSpace(RowVersion))
            {
                element.Add(new XElement("RowVersion", RowVersion));
            }

            return element;
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null) return;

            // Casting a missing XElement or XAttribute to a nullable type yields null, which lets
            // the ?? chain fall back. For example, an element with only an Id attribute and a
            // LayerName child sets Id and Name and leaves every other value unchanged.
            Id = (Guid?)element.Element("Id") ?? (Guid?)element.Attribute("Id") ?? Id;

            Name = (string)element.Element("Name") ?? (string)element.Element("LayerName") ?? Name;

            
            Category = (string)element.Element("Category") ?? Category;
            
            RowVersion = (string)element.Element("RowVersion") ?? (string)element.Attribute("RowVersion") ?? RowVersion;

            CrsId = (int?)element.Element("CrsId") ?? (int?)element.Element("CRSID") ?? CrsId;
            SequenceNumber = (int?)element.Element("SequenceNumber") ?? (int?)element.Attribute("SequenceNumber") ?? SequenceNumber;
            Opacity = (double?)element.Element("Opacity") ?? Opacity;
        }

        public bool Equals(GisLayerConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return Id.Equals(other.Id) &&
                   Name == other.Name &&
                   Category ==other.Category &&
                   CrsId == other.CrsId &&
                   SequenceNumber == other.SequenceNumber &&
                   Opacity.Equals(other.Opacity) &&
                   RowVersion == other.RowVersion;
        }
    }
}
