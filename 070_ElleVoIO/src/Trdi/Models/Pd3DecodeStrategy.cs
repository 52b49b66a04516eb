/*
 * Decodes PD3 binary records into data sentences: each call to Decode builds one TrdiPd3 from the
 * given bytes, stamps it with this strategy's latency, and passes it on through
 * NotifyNewDataSentence.
 */
namespace ElleVo.IO.Trdi.Models
{
    using System;
    using Common.Interfaces;
    using System.Xml.Linq;

    public class Pd3DecodeStrategy : TRdiDecodeStrategy
    {
        public Pd3DecodeStrategy(IUniqueName parent)
            : base(parent, "PD3", typeof(TrdiPd3))
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Returns true once the sentence is built; a buffer shorter than the fixed PD3 read
        /// positions throws from the TrdiPd3 constructor instead.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            var dataSentence = new TrdiPd3(systemTime, data, offset, count)
            {
                Latency = Latency
            };

            NotifyNewDataSentence(dataSentence);

            return true;
        }
    }
}
