/*
 * Base class for TSS decoders: it holds the latency each subclass stamps on its sentences and
 * saves or restores that latency as XML.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Tss.Models
{
    public abstract class TssStrategy : DataSentenceStrategy, IDecodeDataSentence
    {
        protected TssStrategy(IUniqueName parent, string category, Type dataSentenceType) :
            base(parent, category, dataSentenceType)
        {
        }

        public TimeSpan Latency { get; internal set; }

        public abstract TssMessageType MessageType { get; }
        public abstract bool Decode(TimeSpan systemTime, byte[] data);

        public override XElement ToXElement(XName name)
        {
            // Writes a Version attribute and the latency, which LINQ to XML stores as an XML
            // duration. FromXElement reads the latency back but ignores Version.
            var xElement = new XElement(name, new XAttribute("Version", "1.0"));
            xElement.Add(new XElement(nameof(Latency), Latency));

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            // The nullable cast yields null when the element is missing, and in that case the
            // current latency is kept.
            TimeSpan? latency = (TimeSpan?)xElement.Element(nameof(Latency));
            Latency = latency ?? Latency;
        }
    }
}
