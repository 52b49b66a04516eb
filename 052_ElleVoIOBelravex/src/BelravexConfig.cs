/*
 * Holds the device-level choice of message format, copies it, compares it and round-trips it
 * through XML. The device keeps one instance and replaces it with a copy when the configure dialog
 * applies an edit that differs, using Equals to skip no-op updates. MessageTypeOptions feeds the
 * format picker.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Belravex
{
    class BelravexConfig : IEquatable<BelravexConfig>
    {
        /// <summary>
        /// Pairs of enum value and display text for the format picker; adding a format here also
        /// needs a case in BelravexDevice.CreateDecodeStrategy or selecting it throws.
        /// </summary>
        public static IEnumerable<Tuple<MessageDataType, string>> MessageTypeOptions
        {
            get
            {
                yield return Tuple.Create(MessageDataType.CDE, "CDE");
                yield return Tuple.Create(MessageDataType.LCE, "LCE");
            }
        }

        public BelravexConfig()
        {
        }

        /// <summary>
        /// The copy lets the dialog edit its own instance without changing the device's until the
        /// edit is applied.
        /// </summary>
        public BelravexConfig(BelravexConfig other)
        {
            MessageDataType = other.MessageDataType;
        }

        public MessageDataType MessageDataType { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("MessageDataType", MessageDataType));
        }

        public void FromXElement(XElement element)
        {
            // A missing element leaves the current format unchanged.
            if (element == null) return;

            // The current value is passed as the fallback argument.
            MessageDataType = element.GetElementValue("MessageDataType", MessageDataType);
        }

        public bool Equals(BelravexConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Equality looks only at MessageDataType, the sole setting, so two configs with the
            // same format count as unchanged.
            return MessageDataType.Equals(other.MessageDataType);
        }
    }
}
