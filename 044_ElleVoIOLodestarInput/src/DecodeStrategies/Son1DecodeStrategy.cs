/*
 * Decode strategy for 46-byte SON1 messages, registered under the "SON1" category with
 * Son1DataSentence as its sentence type. Decode parses the buffer into a sentence stamped with
 * this strategy's latency and publishes it only when it yields observations. The XML members hide
 * the base ones and simply delegate to them.
 */
namespace ElleVo.IO.LodestarInput.DecodeStrategies
{
    #region Using Directives

    using System;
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

    public class Son1DecodeStrategy : LodestarDecodeStrategy
    {
        public Son1DecodeStrategy(IUniqueName parent) : base(parent, "SON1", typeof(Son1DataSentence))
        {
            // Starts at zero latency; FromXElement can replace it from saved configuration.
            Latency = new TimeSpan(0);
        }

        public new XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public new void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        public override bool Decode(TimeSpan systemTime, byte[] data)
        {
            var son1Sentence = new Son1DataSentence(systemTime, data)
            {
                Latency = Latency
            };

            // The return value tells the caller whether a sentence was published, and only
            // published sentences are counted by the device.
            if (son1Sentence.Observations.Count > 0)
            {
                NotifyNewDataSentence(son1Sentence);

                return true;
            }

            return false;
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
