/*
 * Base for the Lodestar decode strategies. It carries the latency applied to decoded sentences and
 * saves and restores that latency as XML. It also offers a factory that picks a strategy from a
 * raw buffer using the same tail test as the sentence factory. Subclasses implement Decode, which
 * turns a message-length buffer into a sentence and publishes it. The constructor ties each
 * strategy to a parent, a category name and the sentence type it produces.
 */
namespace ElleVo.IO.LodestarInput.DecodeStrategies
{
    #region Using Directives

    using System;
    using System.Linq;
    using System.Xml.Linq;
    using Common.Extensions;
    using Common.Helpers;
    using Common.Interfaces;
    using IODevice;
    using IODevice.IO.ViewModels;
    using IODevice.ViewModels;
    using DataSentences;
    using NavViewCore.Observations;
    using NavViewCore.Observations.DataSentences;
    using NavViewCore.Observations.ViewModels;
    using Common.Units;

    #endregion

    public abstract class LodestarDecodeStrategy : DataSentenceStrategy, IDecodeDataSentence
    {
        object padlock;

        static int Son1MessageLength = 46;
        static int Son2MessageLength = 38;

        /// <summary>
        /// Tail bytes copied by Create for the chosen message; Decode takes its buffer as an
        /// argument instead.
        /// </summary>
        public byte[] Data;

        public abstract bool Decode(TimeSpan systemTime, byte[] data);

        public static LodestarDecodeStrategy Create(IUniqueName parent, string category, Type dataSentenceType, TimeSpan latency, byte[] data)
        {
            // A byte of 58 at 46 bytes from the end selects SON1; otherwise a byte of 58 at 38
            // bytes from the end selects SON2; otherwise the result is null.
            if (data[data.Count() - Son1MessageLength] == 58)
            {
                var son1Data = new byte[Son1MessageLength];
                Array.Copy(data, data.Count() - 46, son1Data, 0, Son1MessageLength);

                return new Son1DecodeStrategy(parent)
                {
                    Data = son1Data,
                    Latency = latency
                };
            }
            else if (data[data.Count() - Son2MessageLength] == 58)
            {
                var son2Data = new byte[Son2MessageLength];
                Array.Copy(data, data.Count() - Son2MessageLength, son2Data, 0, Son2MessageLength);

                return new Son2DecodeStrategy(parent)
                {
                    Data = son2Data,
                    Latency = latency
                };
            }

            return null;
        }

        public LodestarDecodeStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            padlock = new object();
        }

        public override XElement ToXElement(XName name)
        {
            // Output shape: the named element with Version="1.0" and a Latency child holding the
            // TimeSpan.
            var xElement = new XElement(name,
                new XAttribute("Version", "1.0"));

            xElement.Add(new XElement("Latency", Latency));

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            // The explicit cast yields null when the Latency element is absent, and in that case
            // the current latency is kept.
            var latency = (TimeSpan?)xElement.Element("Latency");
            Latency = latency.HasValue ? latency.Value : Latency;
        }

        public TimeSpan Latency { get; internal set; }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
