using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// SVS aiding configuration.  How the sensors are used to aid the navigation.
    /// </summary>
    internal class SvsAidingConfig : IEquatable<SvsAidingConfig>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SvsAidingConfig"/> class.
        /// </summary>
        public SvsAidingConfig()
        {
            SvsProviderConfig = new SpeedProviderConfig();
            // Aiding starts disabled, because IsEnabled defaults to false.
            AidingMethodType = SvsAidingMethodType.NavSystem;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="config"><see cref="SvsAidingConfig"/> to copy.</param>
        public SvsAidingConfig(SvsAidingConfig config)
        {
            // The copy goes through UpdateFrom, so config must not be null.
            UpdateFrom(config);
        }

        /// <summary>
        /// Updates the configuration from <paramref name="other"/>.  
        /// Note: Updates are not copies, they are updates from existing members.
        /// </summary>
        /// <param name="other"><see cref="SvsAidingConfig"/> to update from.</param>
        public void UpdateFrom(SvsAidingConfig other)
        {
            IsEnabled = other.IsEnabled;
            AidingMethodType = other.AidingMethodType;
            // A new SpeedProviderConfig is made so the two configs never share one provider
            // object; FromXElement later changes the provider in place, and a shared one would
            // change both.
            SvsProviderConfig = new SpeedProviderConfig(other.SvsProviderConfig);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the SVS aiding is enabled or not.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the type of SVS aiding method for the sensors.
        /// </summary>
        public SvsAidingMethodType AidingMethodType { get; set; }

        /// <summary>
        /// Gets or sets the speed provider configuration.
        /// </summary>
        public SpeedProviderConfig SvsProviderConfig { get; set; }

        /// <summary>   
        /// Returns the XML element representing the SVS Aiding Configuration.
        /// </summary>
        /// <param name="name">name to assign to the returned XElement.</param>
        /// <returns>Returns the XML element representing the SVS Aiding Configuration.</returns>
        public XElement ToXElement(XName name)
        {
            // These element names must match the ones read in FromXElement, or a saved config will
            // not load back.
            return new XElement(name,
                SvsProviderConfig.ToXElement("SvsProvider"),
                new XElement("AidingType", AidingMethodType),
                new XElement("IsEnabled", IsEnabled));
        }

        /// <summary>
        /// Updates the SVS aiding configuration from the input XML.
        /// </summary>
        /// <param name="element">XML element to use to get the configuration.</param>
        public void FromXElement(XElement element)
        {
            // A missing IsEnabled element converts to a null bool?, so aiding reads as disabled.
            IsEnabled = ((bool?)element.Element("IsEnabled")).GetValueOrDefault();
            AidingMethodType = element.GetElementValue<SvsAidingMethodType>("AidingType");
            // This fills the existing provider object in place rather than replacing it.
            SvsProviderConfig.FromXElement(element.Element("SvsProvider"));
        }



        /// <summary>
        /// Override from IEquatable indicating whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">The config to compare to.</param>
        public bool Equals(SvsAidingConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return IsEnabled == other.IsEnabled && AidingMethodType == other.AidingMethodType &&
                   SvsProviderConfig.Equals(other.SvsProviderConfig);
        }

        /// <summary>
        /// Override indicating whether the current object is equal to another object of the same type.  
        /// Calls IEquatable override.
        /// </summary>
        /// <param name="obj">The config to compare to.</param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check keeps Equals symmetric: a derived instance never equals a base
            // one, even with the same field values.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SvsAidingConfig)obj);
        }

        /// <summary>
        /// Hash function override.
        /// </summary>
        /// <returns>hash function</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = IsEnabled.GetHashCode();
                // Each step multiplies the running value by 397 before mixing in the next field.
                // The hash uses the same three fields as Equals, so equal configs hash alike.
                hashCode = (hashCode * 397) ^ (int)AidingMethodType;
                hashCode = (hashCode * 397) ^ (SvsProviderConfig != null ? SvsProviderConfig.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
