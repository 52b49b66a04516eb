/*
 * Holds the settings of one reference system: an integer id, a name, a description, a three-axis
 * offset and the Guid of its data source. The copy and XML constructors first run the id
 * constructor for defaults, then overwrite the fields. Value equality and hashing both cover all
 * five properties.
 */
namespace ElleVo.UsblCal.Models
{
    using System;
    using System.Xml.Linq;

    using Common.Coordinates;
    using Common.Extensions;

    public class ReferenceSystemConfig : IEquatable<ReferenceSystemConfig>
    {
        #region Constructors

        public ReferenceSystemConfig(int id)
        {
            Id = id;
            Name = "New System";
            Description = string.Empty;
            Offsets = new Engineering3D();
            DataSourceId = Guid.Empty;
        }

        /// <summary>
        /// Id comes through the chained constructor because UpdateFrom copies every property except
        /// Id.
        /// </summary>
        public ReferenceSystemConfig(ReferenceSystemConfig other)
            : this(other.Id)
        {
            UpdateFrom(other);
        }

        public void UpdateFrom(ReferenceSystemConfig other)
        {
            Name = other.Name;
            Description = other.Description;
            // A new Engineering3D is built from the other's offsets, so the two configs never hold
            // the same offsets object.
            Offsets = new Engineering3D(other.Offsets);
            DataSourceId = other.DataSourceId;
    }

        /// <summary>
        /// The explicit int cast on the Id attribute throws if the attribute is absent;
        /// FromXElement then reads Id again along with the rest.
        /// </summary>
        public ReferenceSystemConfig(XElement element)
            : this((int)element.Attribute("Id"))
        {
            FromXElement(element);
        }

        #endregion Constructors

        #region Methods

        public void FromXElement(XElement element)
        {
            Id = (int)element.Attribute("Id");
            // DataSourceId is required, because casting a missing attribute to Guid throws, while
            // Name and Description pass a default value to GetElementValue.
            DataSourceId = (Guid)element.Attribute("DataSourceId");
            Name = element.GetElementValue("Name", "<No Name>");
            Description = element.GetElementValue("Description", string.Empty);
            Offsets = new Engineering3D(element.Element("Offsets"));
        }
        #endregion Methods

        #region Properties

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Engineering3D Offsets { get; set; }

        /// <summary>
        /// Id of the data source for the entity defined by this reference system.
        /// </summary>
        public Guid DataSourceId { get; set; }
        #endregion Properties

        public bool Equals(ReferenceSystemConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id == other.Id && Name == other.Name && Description == other.Description && Equals(Offsets, other.Offsets) && DataSourceId.Equals(other.DataSourceId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ReferenceSystemConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies the running value by 397 and xors in the next field's hash,
                // with null strings and offsets counting as 0, and unchecked lets the product wrap
                // on overflow. For Id 1 and a null Name, the second step gives 1 * 397 ^ 0 = 397.
                var hashCode = Id;
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Offsets != null ? Offsets.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ DataSourceId.GetHashCode();
                return hashCode;
            }
        }
    }
}
