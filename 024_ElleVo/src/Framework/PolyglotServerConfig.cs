using System;
using System.Xml.Linq;

namespace ElleVo.Framework
{
    /// <summary>
    /// Class to hold the server config for Redis and MongoDB to use for Polyglot integration
    /// </summary>
    public class PolyglotServerConfig : IEquatable<PolyglotServerConfig>
    {
        /// <summary>
        /// Parameterless Constructor to be used for Deserialization
        /// </summary>
        public PolyglotServerConfig()
        {
            RedisSettings = new ServerSettings("localhost:6379");
            MongoSettings = new ServerSettings("mongodb://localhost:27017");
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public PolyglotServerConfig(PolyglotServerConfig other)
            : this()
        {
            // this() creates fresh settings first, so values are copied into this instance's own
            // objects rather than sharing those of other.
            Updatefrom(other);
        }

        /// <summary>
        /// Constructor from xml
        /// </summary>
        /// <param name="element"></param>
        public PolyglotServerConfig(XElement element)
            : this()
        {
            FromXElement(element);
        }

        public void FromXElement(XElement element)
        {
            // These child names must match the ones written by ToXElement so a saved config loads
            // back. A null element throws here.
            RedisSettings.FromXElement(element.Element("RedisSettings"));
            MongoSettings.FromXElement(element.Element("MongoSettings"));
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                                  RedisSettings.ToXElement("RedisSettings"),
                                  MongoSettings.ToXElement("MongoSettings"));
        }

        /// <summary>
        /// Update both redis and mongo settings
        /// </summary>
        /// <param name="other"></param>
        public void Updatefrom(PolyglotServerConfig other)
        {
            RedisSettings.UpdateFrom(other.RedisSettings);
            MongoSettings.UpdateFrom(other.MongoSettings);
        }

        public void Disable()
        {
            RedisSettings.IsEnabled = false;
            MongoSettings.IsEnabled = false;
        }

        /// <summary>
        /// RedisSettings server setting
        /// </summary>
        public ServerSettings RedisSettings { get; set; }

        /// <summary>
        /// MongoSettings server setting
        /// </summary>
        public ServerSettings MongoSettings { get; set; }

        /// <summary>
        /// One of the servers is enabled
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Disable makes this false.
                return RedisSettings.IsEnabled || MongoSettings.IsEnabled;
            }
        }


        /// <summary>
        /// Equals for IEqualble
        /// </summary>
        /// <param name="other">Other PolyglotServerConfig</param>
        /// <returns>true when options match</returns>
        public bool Equals(PolyglotServerConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals treats two nulls as equal and one null as unequal before
            // calling the settings' own Equals.
            return Equals(RedisSettings, other.RedisSettings) && Equals(MongoSettings, other.MongoSettings);
        }

        /// <summary>
        /// Equals for object
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>true when object equals</returns>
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

            // Requires the exact same runtime type, so a derived instance never equals a base
            // instance even with matching settings.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PolyglotServerConfig)obj);
        }

        /// <summary>
        /// Hash Code
        /// </summary>
        /// <returns>The Hash Code</returns>
        public override int GetHashCode()
        {
            // Multiplying the first hash by 397 makes swapping the Redis and Mongo settings give a
            // different hash. Null settings count as 0, so this stays consistent with Equals.
            return ((RedisSettings != null ? RedisSettings.GetHashCode() : 0) * 397) ^
                   (MongoSettings != null ? MongoSettings.GetHashCode() : 0);
        }
    }
}
