using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Settings for one monitored value: which source, which property on it, and how to show it.
    /// Values can be copied, compared and saved to or loaded from XML.
    /// </summary>
    public class DataMonitorSourceConfig : IEquatable<DataMonitorSourceConfig>
    {
        /// <summary>
        /// Reads the older layout. Any missing piece falls back to "--", Guid.Empty or an empty
        /// string, and UnitCode stays 0. A null element gives null, not a default instance.
        /// </summary>
        public static DataMonitorSourceConfig FromV1Format(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            // The initializer runs after the default constructor, so the "A" name is always
            // replaced here.
            return new DataMonitorSourceConfig
            {
                Name = (string)element.Attribute("DisplayName") ?? "--",
                DataSourceId = (Guid?)element.Element("DataProvider")?.Element("DataSource")?.Attribute("Id") ?? Guid.Empty,
                PropertyName = (string)element.Element("DataProvider")?.Element("DataSource")?.Element("PropertyName") ?? string.Empty,
                UnitName = (string)element.Element("UnitConverter")?.Element("UnitName") ?? string.Empty,
                Format = (string)element.Element("Formatter")?.Element("Format") ?? string.Empty
            };
        }

        #region Constructors

        public DataMonitorSourceConfig()
        {
            Name = "A";
            DataSourceId = Guid.Empty;
            PropertyName = string.Empty;
            UnitCode = 0;
            UnitName = string.Empty;
            Format = string.Empty;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public DataMonitorSourceConfig(DataMonitorSourceConfig other)
        {
            Name = other.Name;
            DataSourceId = other.DataSourceId;
            PropertyName = other.PropertyName;
            UnitCode = other.UnitCode;
            UnitName = other.UnitName;
            Format = other.Format;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The Guid is written in its default text form, which the (Guid?) cast in FromXElement
        /// reads back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Name", Name),
                new XElement("DataSourceId", DataSourceId),
                new XElement("PropertyName", PropertyName),
                new XElement("UnitCode", UnitCode),
                new XElement("Format", Format)
            );
        }

        /// <summary>
        /// Updates this instance in place. A missing element keeps the current value, and a null
        /// element leaves everything unchanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Name = (string)element.Element("Name") ?? Name;
            DataSourceId = (Guid?)element.Element("DataSourceId") ?? DataSourceId;
            PropertyName = (string)element.Element("PropertyName") ?? PropertyName; ;
            UnitCode = (int?)element.Element("UnitCode") ?? UnitCode;
            Format = (string)element.Element("Format") ?? Format;
        }
        #endregion

        #region Base Class Overrides
        public bool Equals(DataMonitorSourceConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // String comparison is ordinal and case-sensitive. UnitName counts even though it is
            // described as redundant.
            return string.Equals(Name, other.Name) &&
                   DataSourceId.Equals(other.DataSourceId) &&
                   string.Equals(PropertyName, other.PropertyName) &&
                   UnitCode == other.UnitCode &&
                   string.Equals(UnitName, other.UnitName) &&
                   string.Equals(Format, other.Format);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so a subclass instance never equals a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((DataMonitorSourceConfig)obj);
        }

        /// <summary>
        /// Uses the same fields as Equals. All of them are settable, so changing one while the
        /// object sits in a hash set or dictionary key leaves it unfindable.
        /// </summary>
        public override int GetHashCode()
        {
            // Multiplying by 397 overflows for large hashes. Unchecked lets it wrap instead of
            // throwing.
            unchecked
            {
                var hashCode = ( Name != null ? Name.GetHashCode() : 0 );
                hashCode = ( hashCode * 397 ) ^ DataSourceId.GetHashCode();
                hashCode = ( hashCode * 397 ) ^ ( PropertyName != null ? PropertyName.GetHashCode() : 0 );
                hashCode = ( hashCode * 397 ) ^ UnitCode;
                hashCode = ( hashCode * 397 ) ^ ( UnitName != null ? UnitName.GetHashCode() : 0 );
                hashCode = ( hashCode * 397 ) ^ ( Format != null ? Format.GetHashCode() : 0 );
                return hashCode;
            }
        }

        #endregion

        // Properties

        /// <summary>
        /// Return friendly version of name/type/source
        /// </summary>
        public string Name { get; set; }
        
        public Guid DataSourceId { get; set; }

        /// <summary>
        /// Name of the properly on the source
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Radio button / number combo
        /// </summary>
        public int UnitCode { get; set; }

        /// <summary>
        /// This is redundant information from the source. It is included here for serilization
        /// and debug purpose, so we can see what the label should be even if we can't connect to
        /// the source
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// If empty string, we don't use this formatter. This is a simple instance for no formatting
        /// or it can describe valid string.Format
        /// (differnece between this and unit conversion class is that the conversion calls really long
        /// 'magic' string conversions. This doesn't
        /// </summary>
        public string Format { get; set; }
    }
}
