/*
 * Holds the LANBEDEX decoder settings, which are just the message type, and converts them to and
 * from XML as one MessageDataType child element. The copy constructor and Equals both deal with
 * that single property.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Rov.Lanbedex
{
    /// <summary>
    /// Holds the LANBEDEX message settings; equality compares only MessageDataType.
    /// </summary>
    class LanbedexConfig : IEquatable<LanbedexConfig>
    {
        /// <summary>
        /// Pairs each selectable message type with its display label; LEXT1 is the only option
        /// yielded.
        /// </summary>
        public static IEnumerable<Tuple<MessageDataType, string>> MessageTypeOptions
        {
            get
            {
                yield return Tuple.Create(MessageDataType.LEXT1, "LEXT1");
            }
        }

        public LanbedexConfig()
        {
        }

        public LanbedexConfig(LanbedexConfig other)
        {
            MessageDataType = other.MessageDataType;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("MessageDataType", MessageDataType));
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;
            // A null element leaves the settings unchanged, and the current MessageDataType is
            // passed to GetElementValue as its fallback.
            MessageDataType = element.GetElementValue("MessageDataType", MessageDataType);
        }

        public MessageDataType MessageDataType { get; set; }
        
        public bool Equals(LanbedexConfig other)
        {
            // A null argument is never equal, and the same instance always is.
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return MessageDataType.Equals(other.MessageDataType);
        }
    }
}
