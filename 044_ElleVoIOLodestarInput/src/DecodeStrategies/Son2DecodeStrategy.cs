/*
 * Decode strategy for 38-byte SON2 messages, registered under the "SON2" category with
 * Son2DataSentence as its sentence type. Decode builds a sentence carrying this strategy's latency
 * and publishes it only when it has observations, returning whether it did. The XML members hide
 * the base ones and delegate to them unchanged.
 */
namespace ElleVo.IO.LodestarInput.DecodeStrategies
{
    #region Using Directives

    using Common.Extensions;
    using Common.Helpers;
    using Common.Interfaces;
    using DataSentences;
    using IODevice;
    using IODevice.IO.ViewModels;
    using IODevice.ViewModels;
    using NavViewCore.Observations;
    using NavViewCore.Observations.DataSentences;
    using NavViewCore.Observations.ViewModels;
    using System;
    using System.Xml.Linq;

    #endregion

    public class Son2DecodeStrategy : LodestarDecodeStrategy
    {
        public Son2DecodeStrategy(IUniqueName parent) : base(parent, "SON2", typeof(Son2DataSentence))
        {
            // Latency stays zero until a saved configuration sets another value.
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
            var son2Sentence = new Son2DataSentence(systemTime, data)
            {
                Latency = Latency
            };

            // A sentence with no observations is dropped silently and false is returned, so the
            // device does not count it.
            if (son2Sentence.Observations.Count > 0)
            {
                NotifyNewDataSentence(son2Sentence);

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
