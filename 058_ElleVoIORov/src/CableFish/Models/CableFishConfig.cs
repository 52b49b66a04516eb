/*
 * Holds the cable fish input settings: a latency, a projected 2D CRS code and five data source
 * ids. Instances are built with defaults or copied property by property. ToXElement saves them to
 * XML and FromXElement restores them, and instances compare by value over all seven properties.
 * FromXElement overwrites only the values whose child elements are present, so loading into a
 * freshly built instance keeps the defaults for anything the XML lacks.
 */
namespace ElleVo.IO.Rov.CableFish.Models
{
    using System;
    using System.Xml.Linq;
    using ElleVo.Geodetics;

    internal class CableFishConfig : IEquatable<CableFishConfig>
    {
        #region Fields

        /// <summary>
        /// Lower and upper bounds for Latency, 0 s and 3 s; setting Latency does not check against
        /// them.
        /// </summary>
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(3);

        #endregion //Fields

        #region Constructor

        public CableFishConfig()
        {
            Latency = TimeSpan.Zero;
            // The CRS code is read from the working geodesy settings once, at construction, so a
            // later change there does not alter this instance.
            Projected2DCrsCode = Geodesy.Instance.Working.CrsCode;
        }

        /// <summary>
        /// Copies all seven properties; other must not be null, since every line reads from it.
        /// </summary>
        public CableFishConfig(CableFishConfig other)
        {
            Latency = other.Latency;
            Projected2DCrsCode = other.Projected2DCrsCode;
            HeadingCableDataSourceId = other.HeadingCableDataSourceId;
            UsblBeaconDataSourceId = other.UsblBeaconDataSourceId;
            CenterChuteDataSourceId = other.CenterChuteDataSourceId;
            KpDataSourceId = other.KpDataSourceId;
            DccDataSourceId = other.DccDataSourceId;
        }

        #endregion //Constructor

        #region Methods

        public XElement ToXElement(XName name)
        {
            // Element names here must match those read in FromXElement for a round trip. TimeSpan
            // and Guid content is written in XML forms, so a 1.5 s latency becomes PT1.5S, which
            // the nullable casts read back.
            return new XElement(name,
                new XElement("Projected2DCrsCode", Projected2DCrsCode),
                new XElement("Latency", Latency),
                new XElement("HeadingCableDataSourceId", HeadingCableDataSourceId),
                new XElement("UsblBeaconDataSourceId", UsblBeaconDataSourceId),
                new XElement("CenterChuteDataSourceId", CenterChuteDataSourceId),
                new XElement("KpDataSourceId", KpDataSourceId),
                new XElement("DccDataSourceId", DccDataSourceId)
                );
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every property unchanged.
            if (element == null)
            {
                return;
            }

            // Each explicit cast yields null when the child is missing, so ?? keeps the current
            // value. A child whose text does not parse throws FormatException, and the assignments
            // made before it stay applied.
            Projected2DCrsCode = (int?)element.Element("Projected2DCrsCode") ?? Projected2DCrsCode;
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            HeadingCableDataSourceId = (Guid?)element.Element("HeadingCableDataSourceId") ?? HeadingCableDataSourceId;
            UsblBeaconDataSourceId = (Guid?)element.Element("UsblBeaconDataSourceId") ?? UsblBeaconDataSourceId;
            CenterChuteDataSourceId = (Guid?)element.Element("CenterChuteDataSourceId") ?? CenterChuteDataSourceId;
            KpDataSourceId = (Guid?)element.Element("KpDataSourceId") ?? KpDataSourceId;
            DccDataSourceId = (Guid?)element.Element("DccDataSourceId") ?? DccDataSourceId;
        }

        #endregion //Methods

        public TimeSpan Latency { get; set; }
        public int Projected2DCrsCode { get; set; }
        public Guid HeadingCableDataSourceId { get; set; }
        public Guid UsblBeaconDataSourceId { get; set; }
        public Guid CenterChuteDataSourceId { get; set; }
        public Guid KpDataSourceId { get; set; }
        public Guid DccDataSourceId { get; set; }

        public bool Equals(CableFishConfig other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Latency.Equals(other.Latency) &&
                   Projected2DCrsCode.Equals(other.Projected2DCrsCode) &&
                   HeadingCableDataSourceId.Equals(other.HeadingCableDataSourceId) &&
                   UsblBeaconDataSourceId.Equals(other.UsblBeaconDataSourceId) &&
                   CenterChuteDataSourceId.Equals(other.CenterChuteDataSourceId) &&
                   KpDataSourceId.Equals(other.KpDataSourceId) &&
                   DccDataSourceId.Equals(other.DccDataSourceId);
        }

        /// <summary>
        /// Only objects of exactly this runtime type can be equal, so a derived instance never
        /// equals a base one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((CableFishConfig)obj);
        }

        public override int GetHashCode()
        {
            // Overflow wraps here; each step multiplies by 397 and XORs in the next of the
            // properties Equals compares. All properties are settable, so changing one after an
            // instance is stored as a hash key hides it from lookup.
            unchecked
            {
                var hashCode = Latency.GetHashCode();

                hashCode = (hashCode * 397) ^ Projected2DCrsCode;
                hashCode = (hashCode * 397) ^ HeadingCableDataSourceId.GetHashCode();
                hashCode = (hashCode * 397) ^ UsblBeaconDataSourceId.GetHashCode();
                hashCode = (hashCode * 397) ^ CenterChuteDataSourceId.GetHashCode();
                hashCode = (hashCode * 397) ^ KpDataSourceId.GetHashCode();
                hashCode = (hashCode * 397) ^ DccDataSourceId.GetHashCode();

                return hashCode;
            }
        }
    }
}
