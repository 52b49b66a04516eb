/*
 * Holds the selected message type, with a copy constructor, XML round-tripping and value equality;
 * the device and the dialog use these to detect changes.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.InertialLabs
{
    internal class InertialLabsMruConfig : IEquatable<InertialLabsMruConfig>
    {
        public InertialLabsMruConfig()
        {
        }

        public InertialLabsMruConfig(InertialLabsMruConfig other)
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
            if (element == null)
                return;
            // The current value is passed as the fallback for a missing element.
            MessageDataType = element.GetElementValue<MessageDataType>("MessageDataType", MessageDataType);
        }

        public MessageDataType MessageDataType { get; set; }

        public bool Equals(InertialLabsMruConfig other)
        {
            if (other == null)
                return false;
            // A reference check comes first; otherwise two configs are equal when their message
            // types match.
            if (this == other)
                return true;
            return MessageDataType.Equals(other.MessageDataType);
        }
    }
}
