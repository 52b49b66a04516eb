/*
 * Builds and saves the settings for one data publisher, which are an id, a name, an observation
 * type, a unit type and a unit. Create reads either the current XML layout or an older layout
 * nested under a PropertyPublisher child. It resolves both types through DataPublisherFactory and
 * UnitConverter, then picks the unit by code in the current layout or by name in the older one.
 * ToXElement writes the same child elements that Create reads in the current layout. Equality
 * compares all five properties, and the == and != operators route through that same Equals.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public class DataPublisherConfig : IEquatable<DataPublisherConfig>
    {

        public static DataPublisherConfig Create(XElement element)
        {
            // A null element gives the default configuration with a fresh random Id, not null.
            if (element == null)
                return new DataPublisherConfig();

            // When this child is present, the older layout is decoded from it and every other
            // child of the element is ignored.
            var propElement = element.Element("PropertyPublisher");

            if (propElement != null)
                return DecodeOldFormat(propElement);

            // A missing Id gets a new random Guid, so loading the same Id-less XML twice gives two
            // configs that are not equal.
            var id = (Guid?) element.Element("Id") ?? Guid.NewGuid();

            var name = (string) element.Element("Name") ?? string.Empty;


            var observationType = DataPublisherFactory.GeObservationType((string) element.Element("ObservationType"));
            var unitType = UnitConverter.GetUnitType((string) element.Element("UnitType"));

            // A missing UnitCode falls back to 0, and First throws InvalidOperationException when
            // no unit of that unit type has the code.
            var unitCode = (int?) element.Element("UnitCode") ?? 0;
            var unit = UnitConverter.GetUnits(unitType).First(i => i.Code == unitCode);
            return new DataPublisherConfig
            {
                Id = id,
                Name = name,
                ObservationType = observationType,
                UnitType = unitType,
                Unit = unit
            };
        }

        private static DataPublisherConfig DecodeOldFormat(XElement element)
        {
            // The explicit Guid conversion throws if the Id attribute is missing, unlike the
            // nullable cast used in Create.
            var id = (Guid) element.Attribute("Id");
            var name = element.GetAttributeValue("Name");
            var observationType = DataPublisherFactory.GeObservationType((string) element.Element("Type"));

            var convertElement = element.Element("ValueToUnit");
            var unitName = (string) convertElement.Element("UnitName");
            var unitType = UnitConverter.GetUnitType((string) convertElement.Element("Type"));
            // The older layout stores the unit by name rather than by code, so the match is on
            // Name, and First throws if nothing matches.
            var unit = UnitConverter.GetUnits(unitType).First(i => i.Name == unitName);
            return new DataPublisherConfig
            {
                // The identifier is not enough in of itself. Two publishers can use the same prop
                // , name and type. So we want to inject a name too
                Id = GuidUtility.Create(id, name),
                Name = name,
                ObservationType = observationType,
                UnitType = unitType,
                Unit = unit
            };
        }

        #region Constructors

        /// <summary>
        /// Sets the default: a distance observation using the first length unit.
        /// </summary>
        public DataPublisherConfig()
        {
            // Each default instance gets its own random Id, so two default-constructed configs
            // never compare equal.
            Id = Guid.NewGuid();
            Name = "Output";
            ObservationType = typeof(DistanceObservation);
            UnitType = typeof(Length);
            Unit = LengthUnits.Units.First();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public DataPublisherConfig(DataPublisherConfig other)
        {
            // Every property is copied, so the copy compares equal to the original under Equals.
            Id = other.Id; 
            Name = other.Name;
            ObservationType = other.ObservationType;
            UnitType = other.UnitType;
            Unit = other.Unit;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("ObservationType", ObservationType.FullName),
                new XElement("UnitType", UnitType.FullName),
                new XElement("UnitCode", Unit.Code)
            );
        }

        #endregion
        #region Base Class Overrides

        public bool Equals(DataPublisherConfig other)
        {
            // The object cast makes this a plain reference check instead of going through the
            // overloaded == operator below.
            if ((object)other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Types are compared with ==, and the static Equals on Unit also handles one or both
            // units being null.
            return Id.Equals(other.Id) && string.Equals(Name, other.Name) && UnitType == other.UnitType && ObservationType == other.ObservationType && Equals(Unit, other.Unit);
        }

        /// <summary>
        /// Determines whether the specified <see cref="DataPublisherConfig"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="DataPublisherConfig"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="DataPublisherConfig"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DataPublisherConfig)obj);
        }

        public static bool operator ==(DataPublisherConfig left, DataPublisherConfig right)
        {
            // The static object.Equals returns true for two nulls and false for one null.
            // Otherwise it calls the Equals override, which in turn reaches the typed Equals.
            return Equals(left, right);
        }

        public static bool operator !=(DataPublisherConfig left, DataPublisherConfig right)
        {
            return !Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash uses the same five properties as Equals, so equal configs hash alike.
                // Multiplying by 397 and XOR-ing mixes each field in, and unchecked lets the
                // multiplication overflow and wrap without throwing.
                var hashCode = Id.GetHashCode();
                hashCode = (hashCode * 397) ^ ( Name != null ? Name.GetHashCode() : 0 );

                hashCode = ( hashCode * 397 ) ^ ( UnitType != null ? UnitType.GetHashCode() : 0 );
                hashCode = ( hashCode * 397 ) ^ ( ObservationType != null ? ObservationType.GetHashCode() : 0 );
                hashCode = ( hashCode * 397 ) ^ ( Unit != null ? Unit.GetHashCode() : 0 );
                return hashCode;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Uniquie Id so that we can correlate a publisher to a monitor.
        /// </summary>
        public Guid Id { get; set; }

        public string Name { get; set; }
        
        public Type ObservationType { get; set; }

        public Type UnitType { get; set; }

        public Unit Unit { get; set; }

        #endregion
    }
}
