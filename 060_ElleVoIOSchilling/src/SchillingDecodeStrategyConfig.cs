/*
 * Holds decoder settings, currently just Latency. The class can be copied and is serialized as an
 * element with Type and Version attributes plus a Latency child. Its members are virtual so that
 * subclass configs can add their own fields.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Schilling
{
    public class SchillingDecodeStrategyConfig
    {
        public SchillingDecodeStrategyConfig()
        {
            Latency = TimeSpan.Zero;
        }

        public SchillingDecodeStrategyConfig(SchillingDecodeStrategyConfig other)
        {
            Latency = other.Latency;
        }

        public TimeSpan Latency { get; set; }

        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute((XName)"Type", GetType().Name),
                new XAttribute((XName)"Version", "1.0")
            );

            element.Add(new XElement((XName)"Latency", Latency));

            return element;

        }

        public virtual void UpdateFrom(SchillingDecodeStrategyConfig other)
        {
            Latency = other.Latency;
        }

        public virtual void FromXElement(XElement xElement)
        {
            // If the Latency element is missing, the cast yields null and the current value is
            // kept.
            Latency = (TimeSpan?)xElement.Element((XName)"Latency") ?? Latency;
        }
    }
}
