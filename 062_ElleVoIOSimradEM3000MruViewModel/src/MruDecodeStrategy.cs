/*
 * Holds the latency and the a-priori sigmas that motion-sensor decoders share, and saves and loads
 * them as XML. Subclasses implement Decode and copy these properties into each sentence they
 * build. The constructor sets defaults of 0.1° for heading, 0.05° for pitch and roll and 0.05 m
 * for heave. FromXElement keeps a default whenever its element is absent from the saved settings.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.SimradEM3000Mru
{
    /// <summary>
    /// Base of a motion sensor's decode: the latency and the a-priori sigmas that go with each
    /// published heading, pitch/roll and heave.
    /// </summary>
    public abstract class MruDecodeStrategy : DataSentenceStrategy, IDecodeDataSentence, IHaveSigmaHeading, IHaveSigmaPitchRoll
    {
        protected MruDecodeStrategy(IUniqueName parent, string category, Type dataSentenceType) :
            base(parent, category, dataSentenceType)
        {
            SigmaHeading = Angle.FromDegrees(0.1);
            SigmaPitch = Angle.FromDegrees(0.05);
            SigmaRoll = Angle.FromDegrees(0.05);
            SigmaHeave = Length.FromMetres(0.05);
        }

        public TimeSpan Latency { get; set; }
        public Angle SigmaHeading { get; set; }
        public Angle SigmaPitch { get; set; }
        public Angle SigmaRoll { get; set; }
        public Length SigmaHeave { get; set; }

        public abstract bool Decode(TimeSpan systemTime, byte[] data);

        public override XElement ToXElement(XName name)
        {
            // Angles are written in decimal degrees and heave in metres, the same units
            // FromXElement reads back.
            return new XElement(name, new XAttribute("Version", "1.0"),
                new XElement(nameof(Latency), Latency),
                new XElement(nameof(SigmaHeading), SigmaHeading.DecimalDegrees),
                new XElement(nameof(SigmaPitch), SigmaPitch.DecimalDegrees),
                new XElement(nameof(SigmaRoll), SigmaRoll.DecimalDegrees),
                new XElement(nameof(SigmaHeave), SigmaHeave.Metres));
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing element falls back to the current value. For example, a config holding
            // only <SigmaRoll>0.2</SigmaRoll> sets roll sigma to 0.2° and leaves the rest
            // unchanged. A present but unparsable value makes the cast throw.
            Latency = (TimeSpan?)element.Element(nameof(Latency)) ?? Latency;
            SigmaHeading = Angle.FromDegrees((double?)element.Element(nameof(SigmaHeading)) ?? SigmaHeading.DecimalDegrees);
            SigmaPitch = Angle.FromDegrees((double?)element.Element(nameof(SigmaPitch)) ?? SigmaPitch.DecimalDegrees);
            SigmaRoll = Angle.FromDegrees((double?)element.Element(nameof(SigmaRoll)) ?? SigmaRoll.DecimalDegrees);
            SigmaHeave = Length.FromMetres((double?)element.Element(nameof(SigmaHeave)) ?? SigmaHeave.Metres);
        }
    }
}
