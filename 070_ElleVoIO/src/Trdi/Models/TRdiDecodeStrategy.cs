/*
 * Holds the configuration shared by TRDI decode strategies (latency, mounting angle, heading and
 * scale corrections) and round-trips it through XML. Subclasses supply Decode, which turns raw
 * bytes into data sentences. The constructor sets neutral corrections and points the data source's
 * view configuration back at this strategy.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Trdi.Models
{
    public abstract class TRdiDecodeStrategy : DataSentenceStrategy,
        IVelocityHorizontalConfiguration,
        IRotation1DCorrection,
        IScale1DCorrection,
        IObservationConfiguration
    {
        public TimeSpan Latency { get; internal set; }

        public bool UseMessageTime { get; set; }

        public Angle MountingAngle { get; set; }
        public Angle HeadingCorrection { get; set; }
        public double ScaleCorrection { get; set; }
        public Angle SigmaHeadingCorrection { get; set; }

        /// <summary>
        /// The Type attribute uses the runtime type name, so a Pd3DecodeStrategy writes its own
        /// class name rather than this base class's.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var xElement = new XElement(name,
                new XAttribute("Type", GetType().Name),
                new XAttribute("Version", "1.0"));

            xElement.Add(MountingAngle.ToXElement("MountingAngle"));
            xElement.Add(HeadingCorrection.ToXElement("HeadingCorrection"));
            xElement.Add(new XElement("ScaleCorrection", ScaleCorrection));
            xElement.Add(SigmaHeadingCorrection.ToXElement("SigmaHeadingCorrection"));
            xElement.Add(new XElement("Latency", Latency));
            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            // A missing Latency element makes the nullable cast yield null, so the current value
            // is kept; a present value is read in the same XmlConvert duration format that
            // ToXElement writes.
            Latency = (TimeSpan?)xElement.Element("Latency") ?? Latency;
            MountingAngle = new Angle(xElement.Element("MountingAngle"));
            HeadingCorrection = new Angle(xElement.Element("HeadingCorrection"));
            SigmaHeadingCorrection = new Angle(xElement.Element("SigmaHeadingCorrection"));
            // ScaleCorrection is read with 1.0 supplied as the default, the same neutral scale the
            // constructor sets.
            ScaleCorrection = xElement.GetElementValue("ScaleCorrection", 1.0);
        }

        protected TRdiDecodeStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category, dataSentenceType)
        {
            MountingAngle = Angle.Empty;
            HeadingCorrection = Angle.Empty;
            ScaleCorrection = 1.0;

            // The lambda returns this strategy, so the data source reaches the current
            // configuration each time it asks.
            DataSource.ViewConfigurationContext = () => this;
        }

        public abstract bool Decode(TimeSpan systemTime, byte[] data, int offset, int count);

        public virtual bool RequiresChecksum() => true;
    }
}
