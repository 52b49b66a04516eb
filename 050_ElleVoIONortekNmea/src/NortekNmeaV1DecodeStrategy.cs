/*
 * Routes each incoming split NMEA sentence to the sub-strategy that handles its header, and
 * persists the UseIecTime option. The constructor creates one strategy per supported sentence type
 * and attaches each one's DataSource as a child of this strategy's DataSource, so their output
 * sits under this device. Decode tests the header against every sub-strategy in turn; the tests
 * are independent ifs, so a header that passes more than one test is decoded by each of those
 * strategies. Only the current profile strategy receives the IEC time.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.IO.NortekNmea.DataSentences;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NortekNmea
{
    /// <summary>
    /// MEF export under the DecodeStrategy contract; NonShared gives each importer its own
    /// instance.
    /// </summary>
    [Export("DecodeStrategy", typeof(DecodeStrategy))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NortekNmeaV1DecodeStrategy : NortekNmeaDecodeStrategy
    {
        public NortekNmeaV1DecodeStrategy(Common.Interfaces.IUniqueName parent) :
            base(parent, "Nortek Nmea", typeof(NortekNmea))
        {
            DbtStrategy = new NmeaDbtStrategy(this);
            DataSource.AddChild(DbtStrategy.DataSource);
            GgaStrategy = new NmeaGgaStrategy(this);
            DataSource.AddChild(GgaStrategy.DataSource);
            VtgStrategy = new NmeaVtgStrategy(this);
            DataSource.AddChild(VtgStrategy.DataSource);
            VbwStrategy = new NmeaVbwStrategy(this);
            DataSource.AddChild(VbwStrategy.DataSource);
            VdrStrategy = new NmeaVdrStrategy(this);
            DataSource.AddChild(VdrStrategy.DataSource);
            VhwStrategy = new NmeaVhwStrategy(this);
            DataSource.AddChild(VhwStrategy.DataSource);
            Bt4Strategy = new NmeaBt4Strategy(this);
            DataSource.AddChild(Bt4Strategy.DataSource);
            I1Strategy = new NmeaI1Strategy(this);
            DataSource.AddChild(I1Strategy.DataSource);
            CurrentProfileStrategy = new NortekCurrentProfileStrategy(this);
            DataSource.AddChild(CurrentProfileStrategy.DataSource);
        }

        /// <summary>
        /// Saved and restored by the XElement methods below; the configuration view model reads and
        /// writes it.
        /// </summary>
        public bool UseIecTime { get; set; }
        
        public NmeaDbtStrategy DbtStrategy { get; set; }

        public NmeaGgaStrategy GgaStrategy { get; set; }

        public NmeaVtgStrategy VtgStrategy { get; set; }

        public NmeaVbwStrategy VbwStrategy { get; set; }

        public NmeaVdrStrategy VdrStrategy { get; set; }
        public NmeaVhwStrategy VhwStrategy { get; set; }
        public NmeaBt4Strategy Bt4Strategy { get; set; }
        public NmeaI1Strategy I1Strategy { get; set; }
        
        public NortekCurrentProfileStrategy CurrentProfileStrategy { get; set; }
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XElement("UseIecTime", UseIecTime));
            return element;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
            // A missing element casts to a null bool?, so settings without it load as false; an
            // element whose text is not a boolean makes the cast throw.
            UseIecTime = (bool?)xElement.Element("UseIecTime") ?? false;
        }
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data, DateTime? iecTime)
        {
            if (NmeaDbt.ThisIsMe(split[0]))
            {
                DbtStrategy.Decode(systemTime, split, data);
            }
            // GGA, VTG, VBW, VDR and VHW are matched through NortekHelpers.CheckHeader, while DBT,
            // BT4 and I1 use each sentence class's ThisIsMe test.
            if (NortekHelpers.CheckHeader(split, "GGA"))
            {
                GgaStrategy.Decode(systemTime, split, data);
            }
            if (NortekHelpers.CheckHeader(split, "VTG"))
            {
                VtgStrategy.Decode(systemTime, split, data);
            }
            if (NortekHelpers.CheckHeader(split, "VBW"))
            {
                VbwStrategy.Decode(systemTime, split, data);
            }
            if (NortekHelpers.CheckHeader(split, "VDR"))
            {
                VdrStrategy.Decode(systemTime, split, data);
            }
            if (NortekHelpers.CheckHeader(split, "VHW"))
            {
                VhwStrategy.Decode(systemTime, split, data);
            }

            if (NmeaBt4.ThisIsMe(split[0]))
            {
                this.Bt4Strategy.Decode(systemTime, split, data);
            }
            if (NmeaI1.ThisIsMe(split[0]))
            {
                this.I1Strategy.Decode(systemTime, split, data);
            }

            // Profile sentences are recognised by the strategy itself through SupportedMessage,
            // not by a sentence class.
            if (CurrentProfileStrategy.SupportedMessage(split[0]))
            {
                CurrentProfileStrategy.Decode(systemTime,split, data, iecTime);
            }

            // Returns true whether or not any sub-strategy matched the header.
            return true;
        }
    }
}
