/*
 * Holds the Id and descriptor that identify one receive report, built from XML, from a descriptor
 * alone, or copied from another config. ToXElement writes both values as attributes, which Create
 * reads as a fallback after child elements. Equality compares both Id and Descriptor.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Nasnet.Models
{
    public class ReceiveReportConfig : IEquatable<ReceiveReportConfig>
    {
        public static ReceiveReportConfig Create(XElement element)
        {
            // Child elements take precedence over attributes. A missing Id gets a fresh Guid, and
            // an Id present but not in Guid form makes the conversion throw. A missing Name
            // defaults to "Vessel", unlike the constructors' "Vehicle".
            var id = (Guid?)element.Element("Id") ?? (Guid?)element.Attribute("Id") ?? Guid.NewGuid();
            var descriptor = (string)element.Element("Name") ?? (string)element.Attribute("Name") ?? "Vessel";

            return new ReceiveReportConfig(id)
            {
                Descriptor = descriptor,
            };
        }

        /// <summary>
        /// Every call makes a new random Id, so two configs created for the same descriptor never
        /// compare equal.
        /// </summary>
        public static ReceiveReportConfig CreateForDescriptor(string descriptor)
        {
            return new ReceiveReportConfig
            {
                Id = Guid.NewGuid(),
                Descriptor = descriptor
            };
        }

        public ReceiveReportConfig()
            : this(Guid.NewGuid())
        { }

        public ReceiveReportConfig(Guid id)
        {
            this.Id = id;
            this.Descriptor = "Vehicle";
        }

        /// <summary>
        /// Copies both values, so the copy is equal to the source until either is changed.
        /// </summary>
        public ReceiveReportConfig(ReceiveReportConfig other)
            : this(other.Id)
        {
            this.Id = other.Id;
            this.Descriptor = other.Descriptor;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", this.Id),
                new XAttribute("Name", this.Descriptor));
        }

        public Guid Id { get; set; }
        public string Descriptor { get; set; }

        public bool Equals(ReceiveReportConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Descriptor is compared with ordinal, case-sensitive string equality.
            return this.Id.Equals(other.Id)
                && this.Descriptor == other.Descriptor;
        }
    }
}
