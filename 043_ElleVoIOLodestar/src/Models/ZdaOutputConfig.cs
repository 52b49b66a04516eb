/*
 * Holds the single ZDA output switch, with deep copying, an XML round trip and value equality.
 */
using System;
using System.Xml.Linq;
using static ElleVo.Common.Extensions.XLinq;

namespace ElleVo.IO.Lodestar.Models
{
    internal class ZdaOutputConfig : IEquatable<ZdaOutputConfig>
    {
        public ZdaOutputConfig()
        {
            IsEnabled = false;
        }

        /// <summary>
        /// Copies the flag; other must not be null.
        /// </summary>
        public ZdaOutputConfig(ZdaOutputConfig other)
        {
            IsEnabled = other.IsEnabled;
        }

        /// <summary>
        /// Returns null for a null element and also whenever parsing throws.
        /// </summary>
        public static explicit operator ZdaOutputConfig(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                ZdaOutputConfig config = new ZdaOutputConfig();
                config.FromXElement(element);
                return config;
            }
            catch
            {
                return null;
            }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, new XElement("IsEnabled", IsEnabled));
        }

        /// <summary>
        /// A null element, or a missing or empty IsEnabled element, keeps the current value.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
        }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Equal when both are non-null and have the same IsEnabled value.
        /// </summary>
        public bool Equals(ZdaOutputConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return IsEnabled == other.IsEnabled;
        }
    }
}
