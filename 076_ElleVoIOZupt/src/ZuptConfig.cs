/*
 * Holds the Zupt device's setting: the message data type that selects which decode strategy the
 * device builds. It supports copy construction, XML round-tripping and value equality, which the
 * configure dialog uses to enable Apply.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using ElleVo.Common.Extensions;

namespace ElleVo.IO.Zupt;

/// <summary>
/// The configuration settings for the Zupt device.
/// </summary>
class ZuptConfig : IEquatable<ZuptConfig>
{
    public static IEnumerable<Tuple<MessageDataType, string>> MessageTypeOptions
    {
        // Yields exactly one entry, HaloCAM, which is the only type ZuptDevice can build a
        // strategy for.
        get { yield return Tuple.Create(MessageDataType.HaloCAM, "HaloCAM"); }
    }

    public ZuptConfig() {}

    public ZuptConfig(ZuptConfig other) 
    {
        MessageDataType = other.MessageDataType;
    }

    public XElement ToXElement(XName name)
    {
        return new XElement(name,
            new XElement("MessageDataType", MessageDataType)
        );
    }

    public void FromXElement(XElement element)
    {
        if (element is null) return;
        MessageDataType = element.GetElementValue<MessageDataType>("MessageDataType", MessageDataType);
    }

    public MessageDataType MessageDataType { get; set; }

    /// <inheritdoc />
    public bool Equals(ZuptConfig? other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return MessageDataType.Equals(other.MessageDataType);
    }
}
