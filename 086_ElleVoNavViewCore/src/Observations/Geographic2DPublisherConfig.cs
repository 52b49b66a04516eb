using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// The configuration for cascading a geographic 2D publisher.
    /// </summary>
    public class Geographic2DPublisherConfig : IEquatable<Geographic2DPublisherConfig>
    {
        /// <summary>
        /// Constructs a default geographic 2D publisher configuration.
        /// </summary>
        public Geographic2DPublisherConfig()
        {
            // 4326 is only the starting code; UpdateConfig falls back to the WGS84 system when no
            // registered system matches the configured code.
            Geographic2DCrsCode = Geodetics.GeodeticConstants.WGS84Geo2DCrsCode;
            ExpectedUpdateFrequency = 1;
            UseCustomErrors = false;
            // Empty sigmas only take effect when UseCustomErrors is switched on; until then the
            // errors from the data source are passed through.
            SigmaLatitude = SigmaLongitude = Length.Empty;
        }
        /// <summary>
        /// Constructs a geographic 2D publisher configuration from another configuration.
        /// </summary>
        /// <param name="other">The configuration from which to copy.</param>
        public Geographic2DPublisherConfig(Geographic2DPublisherConfig other)
        {
            // Every property is copied, so Equals on the copy holds against the source until one
            // of them is changed.
            Geographic2DCrsCode = other.Geographic2DCrsCode;
            UseCustomErrors = other.UseCustomErrors;
            SigmaLatitude = other.SigmaLatitude;
            SigmaLongitude = other.SigmaLongitude;
            ExpectedUpdateFrequency = other.ExpectedUpdateFrequency;
        }

        /// <summary>
        /// The Geographic 2D system code.
        /// </summary>
        public int Geographic2DCrsCode { get; set; }
        /// <summary>
        /// The expected frequency with which the receiver updates and publishes Geographic 2D data.
        /// </summary>
        public double ExpectedUpdateFrequency { get; set; }
        /// <summary>
        /// Indicates whether to use the measurement errors from the data source or use a custom set of errors.
        /// </summary>
        public bool UseCustomErrors { get; set; }
        /// <summary>
        /// The sigma latitude of the custom error set.
        /// </summary>
        public Length SigmaLatitude { get; set; }
        /// <summary>
        /// The sigma longitude of the custom error set.
        /// </summary>
        public Length SigmaLongitude { get; set; }

        /// <summary>
        /// Transform the configuration to an XML element.
        /// </summary>
        /// <param name="name">The name of the XML element.</param>
        /// <returns>The XML element representing the configuration.</returns>
        public XElement ToXElement(XName name)
        {
            // Element names come from nameof, so renaming a property changes the XML and older
            // files stop loading that value.
            return new XElement(name,
                new XElement(nameof(Geographic2DCrsCode), Geographic2DCrsCode),
                new XElement(nameof(ExpectedUpdateFrequency), ExpectedUpdateFrequency),
                new XElement(nameof(UseCustomErrors), UseCustomErrors),
                SigmaLatitude.ToXElement(nameof(SigmaLatitude)),
                SigmaLongitude.ToXElement(nameof(SigmaLongitude))
            );
        }
        /// <summary>
        /// Populate the configuration from an XML element.
        /// </summary>
        /// <param name="element">The XML element containing the configuration information.</param>
        public void FromXElement(XElement element)
        {
            // Each missing element keeps the current value instead of resetting it, so a partial
            // element only overrides what it contains.
            Geographic2DCrsCode = (int?)element.Element(nameof(Geographic2DCrsCode)) ?? Geographic2DCrsCode;
            ExpectedUpdateFrequency = (double?)element.Element(nameof(ExpectedUpdateFrequency)) ?? ExpectedUpdateFrequency;
            UseCustomErrors = (bool?)element.Element(nameof(UseCustomErrors)) ?? UseCustomErrors;
            // Length is read through an explicit conversion from XElement, matching the element
            // written by Length.ToXElement.
            SigmaLatitude = (Length?)element.Element(nameof(SigmaLatitude)) ?? SigmaLatitude;
            SigmaLongitude = (Length?)element.Element(nameof(SigmaLongitude)) ?? SigmaLongitude;
        }
        /// <summary>
        /// Indicates whether the actual value of this Geographic2DPublisherConfig is equal to the actual value of another Geographic2DPublisherConfig.
        /// </summary>
        /// <param name="other">The other value to test for equality.</param>
        /// <returns>true if the arguments are values; otherwise false.</returns>
        public bool Equals(Geographic2DPublisherConfig other) => Geographic2DCrsCode == other.Geographic2DCrsCode &&
                                                                 ExpectedUpdateFrequency.EQ(other.ExpectedUpdateFrequency) &&
                                                                 UseCustomErrors == other.UseCustomErrors &&
                                                                 SigmaLatitude == other.SigmaLatitude &&
                                                                 SigmaLongitude == other.SigmaLongitude;
    }
}
