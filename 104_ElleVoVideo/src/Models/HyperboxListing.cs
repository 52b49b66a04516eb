/*
 * Stores one Hyperbox entry as an Id plus name, description and URI, and copies, serializes and
 * compares it. The Id is set only by the constructors, so UpdateFrom and FromXElement change the
 * other fields while the identity stays the same. Equality compares all four fields, but the hash
 * uses only the Id.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.Video.Models
{
    class HyperboxListing : IUniqueName, IEquatable<HyperboxListing>
    {
        /// <summary>
        /// Sets defaults for every field except Id, which stays Guid.Empty until a public
        /// constructor assigns it.
        /// </summary>
        protected HyperboxListing()
        {
            Name = "HB";
            Description = string.Empty;
            Uri = "http://<ip address>:<port>";
        }

        /// <summary>
        /// Copies the Id and then uses UpdateFrom for the rest, so all four fields match the
        /// source.
        /// </summary>
        public HyperboxListing(HyperboxListing other)
        {
            Id = other.Id;
            UpdateFrom(other);
        }

        public HyperboxListing(Guid id)
            : this()
        {
            Id = id;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Uri { get; set; }

        /// <summary>
        /// Leaves Id untouched, so a listing can take another's values and still keep its own
        /// identity.
        /// </summary>
        public void UpdateFrom(HyperboxListing other)
        {
            Name = other.Name;
            Description = other.Description;
            Uri = other.Uri;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Uri", Uri));
        }

        /// <summary>
        /// Id is written by ToXElement but not read back here, so the listing keeps its own Id. A
        /// null element changes nothing, and a missing child sets that property to null.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;

            Name = (string)element.Element("Name");
            Description = (string)element.Element("Description");
            Uri = (string)element.Element("Uri");
        }

        public bool Equals(HyperboxListing other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // String comparisons are ordinal and allow null, so two listings with a null
            // Description are still equal.
            return Id.Equals(other.Id) && string.Equals(Name, other.Name) && string.Equals(Description, other.Description) && string.Equals(Uri, other.Uri);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a subclass instance is never equal to a
            // base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((HyperboxListing) obj);
        }

        /// <summary>
        /// Id alone, which copies keep and edits never change.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public static bool operator ==(HyperboxListing left, HyperboxListing right)
        {
            // Uses the static object.Equals, which handles nulls on either side before calling the
            // override.
            return Equals(left, right);
        }

        public static bool operator !=(HyperboxListing left, HyperboxListing right)
        {
            return !Equals(left, right);
        }
    }
}
