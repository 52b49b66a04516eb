/*
 * Holds one data server's connection settings and lets them be copied from another instance or
 * written to and read from an xml element with Enabled, ConnectionString and PreferSlave children.
 * Equals and GetHashCode use the same three values, so two instances with identical settings
 * compare equal and hash alike.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Framework
{
    /// <summary>
    /// The connection to one data server (Redis or MongoDB): its connection string and whether it
    /// is used.
    /// </summary>
    public class ServerSettings : IEquatable<ServerSettings>
    {
        /// <summary>
        /// Only the connection string is set here; IsEnabled and PreferSlave start as false.
        /// </summary>
        public ServerSettings(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Read from a replica rather than the primary (Redis).
        /// </summary>
        public bool PreferSlave { get; set; }

        /// <summary>
        /// Copies all three values; a null other throws a NullReferenceException on the first read.
        /// </summary>
        public void UpdateFrom(ServerSettings other)
        {
            ConnectionString = other.ConnectionString;
            IsEnabled = other.IsEnabled;
            PreferSlave = other.PreferSlave;
        }

        public XElement ToXElement(XName name)
        {
            // XElement writes the booleans in xml form, as "true" or "false".
            return new XElement(name,
                new XElement("Enabled", IsEnabled),
                new XElement("ConnectionString", ConnectionString),
                new XElement("PreferSlave", PreferSlave));
        }

        /// <summary>
        /// Reads what ToXElement writes; a missing element or value keeps the current setting.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            IsEnabled = element.GetElementValue("Enabled", IsEnabled);
            ConnectionString = element.GetElementValue("ConnectionString", ConnectionString);
            PreferSlave = element.GetElementValue("PreferSlave", PreferSlave);
        }

        public bool Equals(ServerSettings other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // string.Equals compares ordinally, so connection strings that differ only in case are
            // not equal.
            return string.Equals(ConnectionString, other.ConnectionString) && IsEnabled == other.IsEnabled && PreferSlave == other.PreferSlave;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ServerSettings);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply by 397 wrap on overflow instead of throwing; a null
            // connection string contributes 0.
            unchecked
            {
                var hashCode = ConnectionString != null ? ConnectionString.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ IsEnabled.GetHashCode();
                hashCode = (hashCode * 397) ^ PreferSlave.GetHashCode();
                return hashCode;
            }
        }
    }
}
